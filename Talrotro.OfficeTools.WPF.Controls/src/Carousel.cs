using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// This class is an image 3D rotation carousel.
    /// Rotation is achieved by the user actions: clicking an item, mouse wheel.
    /// Items are added to the end of the items list. For every item added an element is added to the carousel.
    /// 
    /// Minimum elements are 2.  If 1 element is added only one element will appear.  
    /// You should not allow the carousel to do this, but it is possible.
    /// </summary>
    public class Carousel : Canvas
    {
        /// <summary>
        /// Raised after every move made by a click or the mouse wheel, never by Reset or by the
        /// public MoveLeft and MoveRight.
        /// </summary>
        public delegate void OnCarouselMovedHandler(object sender, EventArgs e);
        public event OnCarouselMovedHandler OnCarouselMoved;

        //min and max scale for images

        private const double MinScale = 0.50;
        /// <summary>
        /// Scale of the two spots beside the front item; the front spot uses MaxScale and the two
        /// outer spots MinScale.
        /// </summary>
        private const double MidScale = 0.75;
        private const double MaxScale = 1.00;

        //number of visible items
        private int _carouselItemCount;

        //array of carousel items
        private List<CarouselItem> _items;

        //min and max opacity for images

        private const double MinOpacity = 0.50;
        /// <summary>
        /// MidOpacity also sizes items: item height is taken as the container height times this
        /// value.
        /// </summary>
        private const double MidOpacity = 0.9;
        private const double MaxOpacity = 1.00;

        /// <summary>
        /// Set as MinHeight only by the constructors that take a visible item count; the
        /// parameterless constructor leaves MinHeight alone.
        /// </summary>
        private const double MinimumHeight = 120;

        /// <summary>
        /// Left shifts every spot index up by one and Right shifts it down by one, wrapping at the
        /// item count.
        /// </summary>
        private enum Direction
        {
            Right = 0,
            Left = 1
        }

        /// <summary>
        /// Shared by every storyboard, so all spots animate in step over a third of a second.
        /// </summary>
        private Duration duration = new Duration(TimeSpan.FromSeconds(0.33));

        //individual item width
        private double _itemWidth = 50;

        //individual item height
        private double _itemHeight = 70;

        //these are the factors used to calculate the y scale placement
        private double _yScaleFar = 0.2;
        /// <summary>
        /// Fraction of item height by which the inner side spots sit lower than the front spot; the
        /// outer spots use _yScaleFar.
        /// </summary>
        private double _yScaleMiddle = 0.1;

        //center of carousel on x plane
        private double _xCenter = 132;

        //center of carousel on y plane
        private double _yCenter = 1.5;

        //current front item of the carousel
        private int _frontItem = 1;

        //parent element the carousel is located within
        private FrameworkElement _containerCanvas;

        //array to keep track of the spots the images are in

        private int[] spotArray;

        /// <summary>
        /// This constructor hooks neither Loaded nor MouseWheel, so the carousel never lays itself
        /// out or turns on the wheel.
        /// </summary>
        public Carousel()
        {
            _items = new List<CarouselItem>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="carouselItemCount">total visible items</param>
        public Carousel(int carouselItemCount)
        {
            // The visible count should not exceed five: only the storyboards MoveTo0 to MoveTo4
            // exist.
            this._items = new List<CarouselItem>();
            this._carouselItemCount = carouselItemCount;

            //add necessary events
            this.Loaded += new RoutedEventHandler(Carousel_Loaded);
            this.MouseWheel += new MouseWheelEventHandler(Carousel_MouseWheel);
            MinHeight = MinimumHeight;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="carouselItemCount">total visible items</param>
        /// <param name="itemWidth">width of individual item</param>
        /// <param name="itemHeight">height of individual item</param>
        public Carousel(int carouselItemCount, double itemWidth, double itemHeight)
        {
            this._items = new List<CarouselItem>();
            this._itemHeight = itemHeight;
            this._itemWidth = itemWidth;
            this._carouselItemCount = carouselItemCount;

            //add necessary events
            this.Loaded += new RoutedEventHandler(Carousel_Loaded);
            this.MouseWheel += new MouseWheelEventHandler(Carousel_MouseWheel);
            MinHeight = MinimumHeight;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="carouselItemCount">total visible items</param>
        /// <param name="itemWidth">width of individual item</param>
        /// <param name="itemHeight">height of individual item</param>
        public Carousel(int carouselItemCount, double itemWidth, double itemHeight, double yScaleFar, double yScaleMiddle)
        {
            this._items = new List<CarouselItem>();
            this._itemHeight = itemHeight;
            this._itemWidth = itemWidth;
            this._yScaleFar = yScaleFar;
            this._yScaleMiddle = yScaleMiddle;
            this._carouselItemCount = carouselItemCount;

            //add necessary events
            this.Loaded += new RoutedEventHandler(Carousel_Loaded);
            this.MouseWheel += new MouseWheelEventHandler(Carousel_MouseWheel);
            this.MinHeight = MinimumHeight;
        }

        /// <summary>
        /// Mouse wheel event handler
        /// </summary>
        private void Carousel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_items.Count < 2)
            {
                return;
            }

            // A positive delta (wheel away from the user) turns right, anything else including
            // zero turns left.
            if (e.Delta > 0)
                MoveRight(1);
            else
                MoveLeft(1);

            CarouselMoved();
        }

        /// <summary>
        /// Carousel loaded, set up initial content
        /// </summary>
        private void Carousel_Loaded(object sender, RoutedEventArgs e)
        {
            // The parent must be a FrameworkElement; the item size and width come from it, not
            // from this control.
            _containerCanvas = (FrameworkElement)this.Parent;

            // Example: a 200 high by 300 wide container gives items 180 high and 240 wide.
            _itemHeight = _containerCanvas.ActualHeight * MidOpacity;
            _itemWidth = _containerCanvas.ActualWidth * 0.80;

            // The centres keep their field defaults until the carousel has a real size.
            if ((this.ActualWidth > 0) && (this.ActualHeight > 0))
            {
                // Example: an actual width of 300 puts _xCenter at 200, so the front spot's Left
                // is 200 * 0.23 = 46.
                _xCenter = this.ActualWidth / 1.5;
                _yCenter = (this.ActualHeight - _itemHeight) / 2;
            }

            this.Width = _containerCanvas.ActualWidth;
            this.Margin = new Thickness(5, 5, 5, 5);

            // Built here, after all items are added, so items created after loading have no spot
            // and are never moved.
            spotArray = new int[_items.Count];

            //set up the elements width and height and set up the spot array
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Element.Width = _itemWidth;
                _items[i].Element.Height = _itemHeight;

                // Spot i starts out holding item i; Move cycles these values on every turn.
                spotArray[i] = i;
            }

            //Create all storyboards that will be used
            BuildStoryboard("MoveTo0", FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), MinOpacity, MinScale, duration);
            BuildStoryboard("MoveTo1", MiddleLeftFormulaX(), _yCenter + (_itemHeight * _yScaleMiddle), MidOpacity, MidScale, duration);
            BuildStoryboard("MoveTo2", MiddleFormulaX(), _yCenter, MaxOpacity, MaxScale, duration);
            BuildStoryboard("MoveTo3", MiddleRightFormulaX(), _yCenter + (_itemHeight * _yScaleMiddle), MidOpacity, MidScale, duration);
            BuildStoryboard("MoveTo4", FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), MinOpacity, MinScale, duration);

            BuildStoryboard("Start", MiddleFormulaX(), _yCenter, MaxOpacity, MaxScale, duration);
            // Hide storyboards shrink to zero scale and opacity so items beyond the visible spots
            // vanish at the edges or the middle.
            BuildStoryboard("HideLeft", FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);
            BuildStoryboard("HideRight", FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);
            BuildStoryboard("HideMiddle", MiddleFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);

            // With fewer items than visible spots, only the items there are take spots.
            _carouselItemCount = Math.Min(_carouselItemCount, _items.Count);

            // Storyboards must exist as resources before this runs, because ArrangeItems starts
            // them by name.
            ArrangeItems();

            //add event handler for resize of container canvas
            _containerCanvas.SizeChanged += new SizeChangedEventHandler(ContainerCanvas_SizeChanged);

            // Set up once: a reload (e.g. switching tabs) keeps the storyboards, items and handlers.
            this.Loaded -= Carousel_Loaded;
        }

        // Handle the container canvas size changing
        private void ContainerCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips resizes to zero, which would give zero-sized items and collapsed spot
            // positions.
            if ((_containerCanvas.ActualHeight == 0) || (_containerCanvas.ActualWidth == 0))
                return;

            _itemHeight = _containerCanvas.ActualHeight * MidOpacity;
            _itemWidth = _containerCanvas.ActualWidth * 0.80;

            if ((this.ActualWidth > 0) && (this.ActualHeight > 0))
            {
                _xCenter = this.ActualWidth / 1.5;
                _yCenter = (this.ActualHeight - _itemHeight) / 2;
            }

            this.Width = _containerCanvas.ActualWidth;
            this.Margin = new Thickness(5, 5, 5, 5);

            // Rebuilding the spot array returns every item to its starting spot, so a resize
            // undoes the current rotation.
            spotArray = new int[_items.Count];

            //set up the elements width and height and set up the spot array
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Element.Width = _itemWidth;
                _items[i].Element.Height = _itemHeight;

                spotArray[i] = i;
            }

            //Update all storyboards that will be used
            UpdateStoryboard("MoveTo0", FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), MinOpacity, MinScale, duration);
            UpdateStoryboard("MoveTo1", MiddleLeftFormulaX(), _yCenter + (_itemHeight * _yScaleMiddle), MidOpacity, MidScale, duration);
            UpdateStoryboard("MoveTo2", MiddleFormulaX(), _yCenter, MaxOpacity, MaxScale, duration);
            UpdateStoryboard("MoveTo3", MiddleRightFormulaX(), _yCenter + (_itemHeight * _yScaleMiddle), MidOpacity, MidScale, duration);
            UpdateStoryboard("MoveTo4", FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), MinOpacity, MinScale, duration);

            UpdateStoryboard("Start", MiddleFormulaX(), _yCenter, MaxOpacity, MaxScale, duration);
            UpdateStoryboard("HideLeft", FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);
            UpdateStoryboard("HideRight", FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);
            UpdateStoryboard("HideMiddle", MiddleFormulaX(), _yCenter + (_itemHeight * _yScaleFar), 0.00, 0.00, duration);

            // Unlike ArrangeItems, this does not add elements to Children, since they were added
            // on load.
            ArrangeResizedItems();

        }

        /// <summary>
        /// Item click event handler
        /// </summary>
        private void OnCarouselClick(object sender, MouseButtonEventArgs e)
        {
            if (_items.Count < 2)
            {
                return;
            }

            // Tag holds the item's index as a string, set in CreateItem.
            int index = Convert.ToInt32(((FrameworkElement)sender).Tag);

            //move the carousel based on the element clicked
            for (int i = 0; i < 5; i++)
            {
                if (spotArray[i] == index)
                {
                    // Clicking the front item does nothing; an outer item turns two steps so it
                    // becomes the front.
                    if (i == 2)
                        return;
                    else if (i == 1)
                        MoveRight(1);
                    else if (i == 0)
                        MoveRight(2);
                    else if (i == 3)
                        MoveLeft(1);
                    else if (i == 4)
                        MoveLeft(2);

                    break;
                }
            }

            CarouselMoved();
        }

        /// <summary>
        /// Arranges the items to default their original settings
        /// All storyboards are reset to their original transition points
        /// </summary>
        public void Reset()
        {
            // Every item goes back to its starting spot, as on load.
            _frontItem = 1;
            for (int i = 0; i < spotArray.Length; i++)
                spotArray[i] = i;

            for (int i = 0; i < _carouselItemCount; i++)
            {
                // Every visible item starts at the front position at full size and then animates
                // out to its spot.
                _items[i].Update(MiddleFormulaX(), _yCenter, CalculateZIndex(i), 1.0, 1.0);
                StartStoryboard("MoveTo" + i, i);
            }

            for (int i = _carouselItemCount; i < _items.Count; i++)
            {
                if (i == _carouselItemCount)
                    _items[i].Update(FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.00, 0.00);
                else if (i == _items.Count - 1)
                    _items[i].Update(FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.00, 0.00);
                else
                    _items[i].Update(MiddleFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.00, 0.00);
            }
        }

        /// <summary>
        /// create an item to be added to the carousel
        /// </summary>
        /// <param name="fe">framework element to be added</param>
        /// <param name="name">name of the item</param>
        public void CreateItem(FrameworkElement fe, string name)
        {
            // Each element gets its own ScaleTransform; the scale animations and
            // CarouselItem.Update cast RenderTransform to it.
            fe.RenderTransform = new ScaleTransform();
            // The tag is the index this item will have in the list, which OnCarouselClick reads
            // back.
            fe.Tag = _items.Count.ToString();
            fe.MouseLeftButtonDown += new MouseButtonEventHandler(OnCarouselClick);
            CarouselItem item = new CarouselItem(this, fe, name);
            _items.Add(item);
        }

        /// <summary>
        /// This method will set the carousel spot count
        /// </summary>
        /// <param name="carouselItemCount">carousel spot count</param>
        public void SetCarouselItemCount(int carouselItemCount)
        {
            // Also drops every item created so far, so items must be created again after this
            // call.
            _items = new List<CarouselItem>();
            this._carouselItemCount = carouselItemCount;
        }

        /// <summary>
        /// Move the carousel left
        /// </summary>
        public void MoveLeft()
        {
            // Both public moves turn the carousel without raising OnCarouselMoved.
            if (_items.Count < 2)
                return;

            MoveLeft(1);
        }

        /// <summary>
        /// Move the carousel right
        /// </summary>
        public void MoveRight()
        {
            if (_items.Count < 2)
                return;

            MoveRight(1);
        }

        /// <summary>
        /// Handle carousel moved
        /// </summary>
        private void CarouselMoved()
        {
            if (OnCarouselMoved != null)
            {
                OnCarouselMoved(this, new EventArgs());
            }
        }

        /// <summary>
        /// Update storyboard to cater for container resizing
        /// </summary>
        private Storyboard UpdateStoryboard(string name, double tox, double toy, double too, double tos, Duration d)
        {
            // Expects the named storyboard to exist already; on a missing name sb is null and
            // Clear throws.
            Storyboard sb = this.Resources[name] as Storyboard;

            sb.Children.Clear();

            DoubleAnimation daX = new DoubleAnimation();
            sb.Children.Add(daX);
            daX.To = tox;
            daX.Duration = d;
            Storyboard.SetTargetProperty(daX, new PropertyPath("(Canvas.Left)"));

            DoubleAnimation daY = new DoubleAnimation();
            sb.Children.Add(daY);
            daY.To = toy;
            daY.Duration = d;
            Storyboard.SetTargetProperty(daY, new PropertyPath("(Canvas.Top)"));

            DoubleAnimation daO = new DoubleAnimation();
            sb.Children.Add(daO);
            daO.To = too;
            daO.Duration = d;
            Storyboard.SetTargetProperty(daO, new PropertyPath("Opacity"));

            DoubleAnimation daS = new DoubleAnimation();
            sb.Children.Add(daS);
            daS.To = tos;
            daS.Duration = d;
            Storyboard.SetTargetProperty(daS, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleX)"));

            DoubleAnimation daScaleY = new DoubleAnimation();
            sb.Children.Add(daScaleY);
            daScaleY.To = tos;
            daScaleY.Duration = d;
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleY)"));

            // Writing the resource back also covers the case where the lookup came from a copy.
            this.Resources[name] = sb;
            return sb;
        }

        /// <summary>
        /// common method for creating a storyboard
        /// </summary>
        /// <param name="name">storyboard spot</param>
        /// <param name="tox">x destination</param>
        /// <param name="toy">y destination</param>
        /// <param name="too">opacity destination</param>
        /// <param name="tos">scale destination</param>
        private Storyboard BuildStoryboard(string name, double tox, double toy, double too, double tos, Duration d)
        {
            Storyboard sb = new Storyboard();
            // Adding a name that already exists throws, so this must run only once per name.
            Resources.Add(name, sb);

            DoubleAnimation daX = new DoubleAnimation();
            sb.Children.Add(daX);
            daX.To = tox;
            daX.Duration = d;
            Storyboard.SetTargetProperty(daX, new PropertyPath("(Canvas.Left)"));

            DoubleAnimation daY = new DoubleAnimation();
            sb.Children.Add(daY);
            daY.To = toy;
            daY.Duration = d;
            Storyboard.SetTargetProperty(daY, new PropertyPath("(Canvas.Top)"));

            DoubleAnimation daO = new DoubleAnimation();
            sb.Children.Add(daO);
            daO.To = too;
            daO.Duration = d;
            Storyboard.SetTargetProperty(daO, new PropertyPath("Opacity"));

            DoubleAnimation daS = new DoubleAnimation();
            sb.Children.Add(daS);
            daS.To = tos;
            daS.Duration = d;
            Storyboard.SetTargetProperty(daS, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleX)"));

            DoubleAnimation daScaleY = new DoubleAnimation();
            sb.Children.Add(daScaleY);
            daScaleY.To = tos;
            daScaleY.Duration = d;
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleY)"));

            return sb;
        }

        /// <summary>
        /// this method will arrange all the items
        /// </summary>
        private void ArrangeItems()
        {
            if (_items.Count == 0)
                return;

            // With one visible spot the item is placed at Left 0 and animated to the front.
            if (_carouselItemCount == 1)
            {
                // Z-index 0 and full scale and opacity are the starting values before the Start
                // animation runs.
                _items[0].Update(0, _yCenter, 0, 1.0, 1.0);

                this.Children.Add(_items[0].Element);

                StartStoryboard("Start", 0);
            }
            else if (_carouselItemCount == 2)
            {
                _items[0].Update(MiddleFormulaX(), _yCenter, 0, 1.0, 1.0);
                this.Children.Add(_items[0].Element);
                // With two visible spots item 0 moves to the inner left spot and item 1 takes the
                // front.
                StartStoryboard("MoveTo1", 0);

                _items[1].Update(MiddleFormulaX(), _yCenter, 1, 1.0, 1.0);
                this.Children.Add(_items[1].Element);
                StartStoryboard("Start", 1);
            }
            else
            {
                for (int i = 0; i < _carouselItemCount; i++)
                {
                    _items[i].Update(MiddleFormulaX(), _yCenter, CalculateZIndex(i), 1.0, 1.0);
                    this.Children.Add(_items[i].Element);
                    StartStoryboard("MoveTo" + i, i);
                }
            }

            // Items past the visible count are placed invisible: the first at far right, the last
            // at far left, the rest in the middle, so they enter from the side the carousel turns
            // toward.
            for (int i = _carouselItemCount; i < _items.Count; i++)
            {
                if (i == _carouselItemCount)
                    _items[i].Update(FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);
                else if (i == _items.Count - 1)
                    _items[i].Update(FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);
                else
                    _items[i].Update(MiddleFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);

                this.Children.Add(_items[i].Element);
            }
        }

        /// <summary>
        /// this method will arrange all the items at resize
        /// </summary>
        private void ArrangeResizedItems()
        {
            if (_items.Count == 0)
                return;

            if (_carouselItemCount == 1)
            {
                _items[0].Update(0, _yCenter, 0, 1.0, 1.0);

                StartStoryboard("Start", 0);
            }
            else if (_carouselItemCount == 2)
            {
                _items[0].Update(MiddleFormulaX(), _yCenter, 0, 1.0, 1.0);
                StartStoryboard("MoveTo1", 0);

                _items[1].Update(MiddleFormulaX(), _yCenter, 1, 1.0, 1.0);
                StartStoryboard("Start", 1);
            }
            else
            {
                for (int i = 0; i < _carouselItemCount; i++)
                {
                    _items[i].Update(MiddleFormulaX(), _yCenter, CalculateZIndex(i), 1.0, 1.0);
                    StartStoryboard("MoveTo" + i, i);
                }
            }

            for (int i = _carouselItemCount; i < _items.Count; i++)
            {
                if (i == _carouselItemCount)
                    _items[i].Update(FarRightFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);
                else if (i == _items.Count - 1)
                    _items[i].Update(FarLeftFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);
                else
                    _items[i].Update(MiddleFormulaX(), _yCenter + (_itemHeight * _yScaleFar), CalculateZIndex(i), 0.0, 0.0);
            }
        }

        /// <summary>
        /// common method for calculating x value
        /// </summary>
        private double FarLeftFormulaX()
        {
            // Worked example with _xCenter 200: spots sit at Left 4, 20, 46, 80 and 140 from far
            // left to far right.
            return _xCenter * 0.02;
        }

        /// <summary>
        /// common method for calculating x value
        /// </summary>
        private double MiddleLeftFormulaX()
        {
            return _xCenter * 0.05 * 2;
        }

        /// <summary>
        /// common method for calculating x value
        /// </summary>
        private double MiddleFormulaX()
        {
            return _xCenter * 0.10 * 2.3;
        }

        /// <summary>
        /// common method for calculating x value
        /// </summary>
        private double MiddleRightFormulaX()
        {
            return _xCenter * 0.10 * 4;
        }

        /// <summary>
        /// common method for calculating x value
        /// </summary>
        private double FarRightFormulaX()
        {
            return _xCenter * 0.10 * 7;
        }

        /// <summary>
        /// Moves the carousel to the right by the given number of spots
        /// This method is called from the item click and mouse wheel handlers
        /// </summary>
        private void MoveRight(int numOfSpots)
        {
            // _frontItem runs from 1 to _carouselItemCount and wraps; it is only a counter and
            // does not pick which items move.
            if (_frontItem + 1 <= _carouselItemCount)
            {
                _frontItem++;
                Move(Direction.Right, numOfSpots);
            }
            else
            {
                _frontItem = 1;
                Move(Direction.Right, numOfSpots);
            }
        }

        /// <summary>
        /// Moves the carousel to the left by the given number of spots
        /// This method is called from the item click and mouse wheel handlers
        /// </summary>
        private void MoveLeft(int numOfSpots)
        {
            // Wraps from 1 down to _carouselItemCount.
            if (_frontItem - 1 >= 1)
            {
                _frontItem--;
                Move(Direction.Left, numOfSpots);
            }
            else
            {
                _frontItem = _carouselItemCount;
                Move(Direction.Left, numOfSpots);
            }
        }

        /// <summary>
        /// Common method for moving the carousel
        /// </summary>
        /// <param name="d">Direction to move, Left or Right</param>
        private void Move(Direction d, int numOfSpots)
        {
            //cycle the spot array
            for (int i = 0; i < _items.Count; i++)
            {
                if (d == Direction.Left)
                {
                    spotArray[i] = spotArray[i] + numOfSpots;

                    // Example with 6 items: spot value 5 becomes 6 and wraps to 0.
                    if (spotArray[i] >= _items.Count)
                        spotArray[i] -= _items.Count;
                }
                else
                {
                    spotArray[i] = spotArray[i] - numOfSpots;

                    if (spotArray[i] < 0)
                        spotArray[i] += _items.Count;
                }
            }

            //if you only have two elements to display call start on the appropriate element
            if (_items.Count < 3)
            {
                if (spotArray[0] == 1)
                {
                    StartStoryboard("MoveTo1", 1);
                    StartStoryboard("MoveTo0", 0);
                    StartStoryboard("Start", 0);
                }
                else
                {
                    StartStoryboard("MoveTo1", 0);
                    StartStoryboard("MoveTo0", 1);
                    StartStoryboard("Start", 1);
                }
            }
            //Ready, set, go!
            else
            {
                // Storyboard MoveToi is retargeted to whichever item now holds spot i, so each
                // visible item animates to its new place.
                if (d == Direction.Left)
                {
                    for (int i = 0; i < _carouselItemCount; i++)
                        StartStoryboard("MoveTo" + i, spotArray[i]);
                }
                else
                {
                    //carefully set the spot targets
                    for (int i = (_carouselItemCount - 1); i > -1; i--)
                        StartStoryboard("MoveTo" + i, spotArray[i]);
                }
            }

            //set the opacity to zero for the element that should be hidden because we have more than five items to display
            if (_items.Count > 5)
            {
                for (int i = 5; i < _items.Count - 2; i++)
                    StartStoryboard("HideMiddle", spotArray[i]);

                StartStoryboard("HideRight", spotArray[5]);
                StartStoryboard("HideLeft", spotArray[_items.Count - 1]);
            }

            //set the zindex of the items on top
            for (int i = 0; i < _carouselItemCount; i++)
            {
                // Z-index follows the spot, so the front spot is drawn above its neighbours.
                Panel.SetZIndex(_items[spotArray[i]].Element, CalculateZIndex(i));
            }

        }

        /// <summary>
        /// Restarts the named storyboard on the item at the given spot
        /// </summary>
        private void StartStoryboard(string name, int spot)
        {
            // Stopping first lets one shared storyboard be retargeted and restarted while it is
            // still running.
            Storyboard sb = this.Resources[name] as Storyboard;
            sb.Stop();
            Storyboard.SetTarget(sb, _items[spot].Element);
            sb.Begin();
        }

        /// <summary>
        /// this method will calculate the z index
        /// </summary>
        private int CalculateZIndex(int spot)
        {
            // Gives 0, 1, 2, 1, 0 for spots 0 to 4 and 0 past them, so the front is on top and
            // each side is symmetric.
            if (spot == 3)
                return 1;
            else if (spot >= 4)
                return 0;
            else
                return spot;
        }

        #region property getters

        public int CurrentSpot
        {
            // This is the wrap counter from MoveLeft and MoveRight, not an item index.
            get { return this._frontItem; }
        }

        public int FronItem
        {
            get
            {
                // Returns the index of the item in the front spot for the given visible count;
                // spotArray is null before loading.
                if (_carouselItemCount > 2)
                    return spotArray[2];
                else if (_carouselItemCount == 1)
                    return spotArray[0];
                else if (_carouselItemCount == 2)
                    return spotArray[1];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns the visible spot count, not the number of items created.
        /// </summary>
        public int TotalNumberOfItems
        {
            get { return _carouselItemCount; }
        }

        #endregion

    }
}
