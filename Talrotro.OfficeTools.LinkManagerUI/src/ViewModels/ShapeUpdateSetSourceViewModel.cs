/*
 * Shape-update view model for choosing a new source file for a single shape. It re-raises the
 * DataMonitor's WorkerStatus changes and adds an abbreviated status text and a visibility for it.
 * AllShapes holds only this instance, for views that bind to a list. The thumbnail shows the
 * original image until the chosen new file has an existing thumbnail file.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeUpdateSetSourceViewModel : ShapeUpdateViewModel
    {
        public ObservableCollection<ShapeUpdateViewModel> AllShapes { get; private set; }

        /// <summary>
        /// Subscribed in the constructor and unsubscribed in Dispose.
        /// </summary>
        private readonly DataMonitor _dataMonitor;

        public string WorkerStatus
        {
            get
            {
                return _dataMonitor.WorkerStatus;
            }
        }

        public string WorkerStatusAbbreviated
        {
            get
            {
                // Statuses over 47 characters shrink to 50: the first 15, then "...", then the
                // last 32; a 60-character status keeps characters 0–14 and 28–59.
                if (_dataMonitor.WorkerStatus.Length > 47)
                {
                    return _dataMonitor.WorkerStatus.Substring(0, 15) + "..."
                        + _dataMonitor.WorkerStatus.Substring(_dataMonitor.WorkerStatus.Length - 32, 32);
                }
                return _dataMonitor.WorkerStatus;
            }
        }

        public Visibility WorkerStatusVisibility
        {
            get
            {
                // Hidden only for an exactly empty status.
                if (_dataMonitor.WorkerStatus != "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public bool ItemActionButtonsAreEnabled
        {
            get
            {
                return false;
            }
        }

        public ShapeUpdateSetSourceViewModel(ShapeUpdate shapeUpdate, 
            DataMonitor passedDataMonitor) : base(shapeUpdate)
        {
            _dataMonitor = passedDataMonitor;
            _dataMonitor.PropertyChanged += OnContentPropertyChanged;
            // When the status at construction is ClickForAction, SelectCurrentCommand runs at
            // once, before AllShapes is created.
            if (CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction)
            {
                this.SelectCurrentCommand.Execute(this);
            }
            AllShapes = new ObservableCollection<ShapeUpdateViewModel>();
            AllShapes.Add(this);
        }

        public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The three dependent properties are raised together because all of them are derived
            // from the monitor's WorkerStatus.
            if (e.PropertyName.CompareTo("WorkerStatus") == 0)
            {
                OnPropertyChanged("WorkerStatus");
                OnPropertyChanged("WorkerStatusAbbreviated");
                OnPropertyChanged("WorkerStatusVisibility");
            }
            base.OnContentPropertyChanged(sender, e);
        }

        #region Thumbnail handling

        /// <summary>
        /// Check if we're (1) loading a new file and (2) the original thumbnail is valid and has been
        /// loaded before showing it.  Otherwise show original thumbnail.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage ThumbnailImage
        {
            get
            {
                // The file check runs on every read, so the image switches as soon as the new
                // file's thumbnail exists on disk.
                if ((NewFile == null) || (NewFile.FullPath == "") || 
                    (!System.IO.File.Exists(NewFile.ThumbnailPath)))
                {
                    return OriginalThumbnailImage;
                }
                return NewFile.ThumbnailImage;
            }
        }

        #endregion

        public override void Dispose()
        {
            _dataMonitor.PropertyChanged -= OnContentPropertyChanged;

            base.Dispose();
        }
    }
}
