/*
 * Animates one dependency property between 0 and 1 to bring this page in and out, and flags list
 * items chosen as new sources. Loading runs the entry animation from 0 to 1; the exit runs from 1
 * to 0 and then calls the supplied action. The property has no change callback, and
 * IsCurrentlyAnimating only compares its value with 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ShapeUpdateSetSourceView.xaml
    /// </summary>
    public partial class ShapeUpdateSetSourceView : UserControl, IAnimatedEntryExitPage
    {
        private double defaultAnimationDuration = 1.0;

        /// <summary>
        /// Progress from 0 (out) to 1 (in); because the default is 0, the page counts as animating
        /// until the entry finishes.
        /// </summary>
        public static readonly DependencyProperty PageExitEntryAnimationProperty =
            DependencyProperty.Register("PageExitEntryAnimation", typeof(double), typeof(ShapeUpdateSetSourceView),
                new UIPropertyMetadata(0.0));

        public ShapeUpdateSetSourceView()
        {
            this.InitializeComponent();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.Background= System.Windows.Media.Brushes.Transparent ;
                
            }

            // As in the list view, the host may set the duration; the parse throws if it is not numeric.
            if (ApplicationProperties.GlobalProperties.ContainsKey(@"defaultAnimationDuration"))
            {
                defaultAnimationDuration = double.Parse(ApplicationProperties.GlobalProperties[@"defaultAnimationDuration"].ToString());
            }

            // The grid is used directly here, without the visual tree walk that the list view
            // needs, and its first row starts selected.
            this.myDataGrid.Grid.SelectedIndex = 0;
            this.myDataGrid.Grid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            this.myDataGrid.Grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DoEntryAnimation();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only new selections set the flag; items that lose selection keep whatever value they
            // had. The cast gives null for other item types, and setting the flag then throws.
            if (e.AddedItems.Count > 0)
            {
                ((sender as ListView).SelectedItem as ShapeAndSourceFileViewModel).IsSelectedAsNew = true;
            }

        }

        
        private void myDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public double PageExitEntryAnimation
        {
            get { return (double)this.GetValue(PageExitEntryAnimationProperty); }
            set { this.SetValue(PageExitEntryAnimationProperty, value); }
        }

        /// <summary>
        /// The completion action runs once the value reaches 0; the value is held there, so the
        /// page then reads as animating.
        /// </summary>
        public void DoExitAnimation(System.Action toCallWhenCompleted)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.Completed += new EventHandler((sender, e) =>
            {
                toCallWhenCompleted.Invoke();
            });
            animation.From = 1;
            animation.To = 0;
            animation.Duration = new Duration(TimeSpan.FromSeconds(defaultAnimationDuration));

            this.BeginAnimation(PageExitEntryAnimationProperty, animation);
        }

        public void DoEntryAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation();

            animation.From = 0;
            animation.To = 1;
            animation.Duration = new Duration(TimeSpan.FromSeconds(defaultAnimationDuration));

            this.BeginAnimation(PageExitEntryAnimationProperty, animation);
        }

        public bool IsCurrentlyAnimating
        {
            get
            {
                // Anything below 1 counts as animating: before the entry finishes, during either
                // animation and after an exit.
                if ((double) this.GetValue(PageExitEntryAnimationProperty) < 1)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
