/*
 * Wraps one ShapeAndSourceFile model for WPF binding and exposes its source-file details,
 * selectability based on validation, and whether it is the owning update's new file. The
 * constructor subscribes to the model's PropertyChanged. OnContentPropertyChanged re-raises those
 * changes together with the properties derived from them, and Dispose unsubscribes. The thumbnail
 * loads lazily: first from the runtime memory cache, then from a cached png file, and otherwise a
 * waiting icon is shown while a background task scales the image and hands the result back to the
 * constructing thread's dispatcher. Instances order by FullPath through IComparable.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using System.Windows.Threading;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeAndSourceFileViewModel : ViewModelBase, IComparable
    {
        /// <summary>
        /// The constructor subscribes to this model's PropertyChanged and Dispose removes the
        /// handler, so the two must stay paired.
        /// </summary>
        public readonly ShapeAndSourceFile _shapeAndSourceFile;
        /// <summary>
        /// The owning update view model; IsSelectedAsNew reads and writes its NewFile.
        /// </summary>
        public readonly ShapeUpdateViewModel _shapeUpdateVM;
        /// <summary>
        /// The dispatcher of the thread that ran the constructor; the background thumbnail work
        /// posts BitmapImage creation and change notifications through it so they run on that
        /// thread.
        /// </summary>
        private Dispatcher _myDispatcher;

        /// <summary>
        /// Null means not loaded yet, and WaitingIconImg means a load is pending; in both cases the
        /// ThumbnailImage getter tries again.
        /// </summary>
        private BitmapImage _thumbnailImage;
        private Visibility _visibility;

        public ShapeAndSourceFileViewModel(ShapeAndSourceFile shapeAndSourceFile, ShapeUpdateViewModel shapeUpdateVM)
        {
            _shapeAndSourceFile = shapeAndSourceFile;
            _shapeAndSourceFile.PropertyChanged += OnContentPropertyChanged;
            _shapeUpdateVM = shapeUpdateVM;
            _myDispatcher = Dispatcher.CurrentDispatcher;
        }

        #region Properties and derived properties

        public string FullPath
        {
            get
            {
                return _shapeAndSourceFile.SourceFile.FullPath;
            }
        }

        public string FileName
        {
            get
            {
                return _shapeAndSourceFile.SourceFile.FileName;
            }
        }

        public string Owner
        {
            get
            {
                return _shapeAndSourceFile.SourceFile.Owner;
            }
        }

        /// <summary>
        /// Returns an empty string whenever LastEdit is DateTime.MinValue, even for an open file.
        /// Otherwise it returns "[Open]" for in-memory files, followed by the date in the general
        /// "G" format of the current culture.
        /// </summary>
        public string LastEdit
        {
            get
            {
                string openMsg = "";
                if (_shapeAndSourceFile.SourceFile.InMemory)
                {
                    openMsg = "[Open]";
                }
                if (_shapeAndSourceFile.SourceFile.LastEdit == DateTime.MinValue)
                {
                    return "";
                }
                else
                {
                    return openMsg + _shapeAndSourceFile.SourceFile.LastEdit.ToString("G");
                }

            }
        }

        public string ThumbnailPath
        {
            get
            {
                return _shapeAndSourceFile.ThumbnailPath;
            }
        }

        public BitmapImage ThumbnailImage
        {
            get
            {
                // Also retried while the waiting icon is set, so a read during a pending load
                // checks the caches again.
                if (_thumbnailImage == null || _thumbnailImage == ResourceUtil.WaitingIconImg)
                {
                    // First attempt to load the thumbnail image using a memory cached image.
                    object resource = RuntimeResourceCache.GetResource(ThumbnailPath);
                    if (resource != null)
                    {
                        _thumbnailImage = (BitmapImage)resource;
                        return _thumbnailImage;
                    }

                    // Swaps the extension, e.g. "C:\t\shape.emf" becomes "C:\t\shape.png"; the
                    // path must contain a dot, because LastIndexOf returns -1 otherwise and
                    // Substring then throws.
                    string pngCachePath = ThumbnailPath.Substring(0, ThumbnailPath.LastIndexOf("."))
                        + ".png";
                    // If the converter reports the png for this thumbnail as valid, it is loaded
                    // straight from its URI and the background conversion is skipped; this result
                    // is not added to the runtime cache.
                    if (EmfToPngConverter.CachedFileIsValid(ThumbnailPath, pngCachePath, 1000,
                        100))
                    {
                        _thumbnailImage = new BitmapImage(new Uri(@pngCachePath, UriKind.RelativeOrAbsolute));
                        return _thumbnailImage;
                    }
                    // Otherwise load and convert the image.
                    _thumbnailImage = ResourceUtil.WaitingIconImg;
                    // Queued at high priority on the helper task dispatcher; the getter does not
                    // wait for it.
                    HelperTaskDispatcher.EnqueueHighPriorityTask(new Talrotro.Util.Threading.CommandAdapter.ExecuteDelegate(() =>
                    {
                        try
                        {
                            // load image and save to memory cache
                            bool alreadyInCache = false;
                            // Looks in the memory cache again on the dispatcher thread, because
                            // another instance with the same ThumbnailPath may have stored the
                            // image since the first lookup; if so, that image is used and the
                            // bindings are notified.
                            _myDispatcher.BeginInvoke(new Action(() =>
                            {
                                object cachedResource = RuntimeResourceCache.GetResource(ThumbnailPath);
                                if (cachedResource != null)
                                {
                                    alreadyInCache = true;
                                    _thumbnailImage = (BitmapImage)cachedResource;
                                    OnPropertyChanged("ThumbnailImage");
                                    OnPropertyChanged("ShowAnimatedWaiting");
                                    OnPropertyChanged("ShowThumbnailImage");
                                }
                            }));
                            if (alreadyInCache)
                                return;

                            // if there isn't a cached resource, make one and see if it's any better
                            System.Drawing.Bitmap thumbnailBMP = null;
                            bool goodImageLoaded = false;
                            try
                            {
                                System.Drawing.Image image = System.Drawing.Image.FromFile(ThumbnailPath);
                                // Only shrinks: for 2000x1500, maxExisting is 2000, scale is 0.5
                                // and the bitmap is 1000x750, while an 800x600 image keeps scale
                                // 1.
                                float maxSize = 1000;
                                float scale = 1;
                                float maxExisting = Math.Max(image.Width, image.Height);
                                if (maxSize < maxExisting)
                                {
                                    scale = maxSize / maxExisting;
                                }
                                thumbnailBMP = new System.Drawing.Bitmap(image, (int)(scale * image.Width), (int)(scale * image.Height));
                                var graphics = System.Drawing.Graphics.FromImage(thumbnailBMP);
                                // Filling with white before drawing puts transparent areas of the
                                // source onto a white background.
                                graphics.Clear(System.Drawing.Color.White);
                                graphics.DrawImage(
                                    image,
                                    0, 0,
                                    scale * image.Width, scale * image.Height);
                                graphics.Dispose();
                                image.Dispose();
                                // Set only after drawing succeeds; it decides whether the result
                                // goes into the runtime cache.
                                goodImageLoaded = true;
                            }
                            catch (Exception exc)
                            {
                                throw exc;
                            }

                            // PNG encoding happens on the background thread, so the dispatcher
                            // thread only decodes; the System.Drawing bitmap is released once it
                            // is saved.
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            thumbnailBMP.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            thumbnailBMP.Dispose();
                            // Create BitmapImage on UI thread and set as _thumbnailImage
                            _myDispatcher.BeginInvoke(new Action(() =>
                            {
                                BitmapImage imageSource = new BitmapImage();
                                imageSource.BeginInit();
                                ms.Seek(0, System.IO.SeekOrigin.Begin);
                                imageSource.StreamSource = ms;
                                // OnLoad makes EndInit read the whole stream, which is why the
                                // stream can be closed afterwards in this action.
                                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                                imageSource.EndInit();
                                ms.Seek(0, System.IO.SeekOrigin.Begin);
                                imageSource.DecodePixelHeight = 100;
                                ms.Close();
                                _thumbnailImage = imageSource;
                                if(goodImageLoaded)
                                    RuntimeResourceCache.SetResource(ThumbnailPath, _thumbnailImage);
                                OnPropertyChanged("ThumbnailImage");
                                OnPropertyChanged("ShowAnimatedWaiting");
                                OnPropertyChanged("ShowThumbnailImage");
                            }));
                        }
                        catch (Exception exc)
                        {
                            // Errors are swallowed when the model's status is Invalid; any other
                            // status rethrows inside the queued task.
                            if (ValidationStatus != ShapeAndSourceFileValidationStatus.Invalid)
                            {
                                throw exc;
                            }
                        }
                    }));
                }
                return _thumbnailImage;
            }
        }

        public virtual Visibility ShowAnimatedWaiting
        {
            get
            {
                // Reading ThumbnailImage here can itself start a load.
                if (ThumbnailImage == ResourceUtil.WaitingIconImg)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public virtual Visibility ShowThumbnailImage
        {
            get
            {
                if (ThumbnailImage != ResourceUtil.WaitingIconImg)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public ShapeAndSourceFileValidationStatus ValidationStatus
        {
            get
            {
                return _shapeAndSourceFile.ValidationStatus;
            }
        }

        public bool AllowSelection
        {
            get
            {
                // Selectable for every status except Invalid and NotAccessible.
                return ValidationStatus != ShapeAndSourceFileValidationStatus.Invalid &&
                    ValidationStatus != ShapeAndSourceFileValidationStatus.NotAccessible;
            }
        }

        public Visibility Visibility
        {
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
            get
            {
                return _visibility;
            }
        }

        public bool IsSelectedAsNew
        {
            get
            {
                // Compares the underlying model references, so another view model wrapping the
                // same model also counts as selected.
                return (AllowSelection && (_shapeUpdateVM.NewFile._shapeAndSourceFile == _shapeAndSourceFile));
            }
            set
            {
                // Setting false leaves NewFile unchanged but still raises the notification, so the
                // binding reads the getter again.
                if (value)
                {
                    _shapeUpdateVM.NewFile = this;
                }
                OnPropertyChanged("IsSelectedAsNew");
            }
        }
        #endregion

        public override void Dispose()
        {
            _shapeAndSourceFile.PropertyChanged -= OnContentPropertyChanged;


            base.Dispose();
        }

        public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each model property is re-raised under its own name, which matches the wrapper
            // properties such as ThumbnailPath and ValidationStatus.
            OnPropertyChanged(e.PropertyName);
            if (e.PropertyName.CompareTo("ThumbnailPath") == 0)
            {
                        // Clearing the image makes the next ThumbnailImage read load from the new
                        // path.
                        _thumbnailImage = null;
                        // Send off an update that something might have changed for everything that
                        // might have changed from the _thumbnailImage null.
                        OnPropertyChanged("ThumbnailImage");
                        OnPropertyChanged("ShowAnimatedWaiting");
                        OnPropertyChanged("ShowThumbnailImage");
            }
            else if (e.PropertyName.CompareTo("ValidationStatus") == 0)
            {
                OnPropertyChanged("AllowSelection");
            }
            // Called after the local handling.
            base.OnContentPropertyChanged(sender, e);
        }

        public int CompareTo(object obj)
        {
            // Requires this exact type: a subclass or any other type throws InvalidCastException,
            // and a null obj fails on GetType. The comparison uses string.CompareTo on FullPath,
            // which is culture-sensitive.
            if (obj.GetType() == typeof(ShapeAndSourceFileViewModel))
            {
                return this.FullPath.CompareTo(((ShapeAndSourceFileViewModel)obj).FullPath);
            }
            else
            {
                throw new InvalidCastException("Wrong type passed to ShapeAndSourceFileViewModel.CompareTo");
            }
        }
    }

}
