/*
 * Pairs one Shape with one SourceFile, plus a thumbnail path and a validation status, as a
 * bindable row. Instances come from Create, which returns a single shared EmptyObject when either
 * part is an empty object. Otherwise it builds a new row that listens to both parts' property
 * changes.
 */
using Talrotro.OfficeTools.DataModel;
using NLog;

namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    public class ShapeAndSourceFile : ModelBase
    {
        private static ShapeAndSourceFile _emptyObject;

        private SourceFile _sourceFile;
        private Shape _shape;
        private ShapeAndSourceFileValidationStatus _validationStatus;
        private string _thumbnailPath;

        /// <summary>
        /// Subscribes to both parts so their PropertyChanged events reach this row's
        /// OnContentPropertyChanged; a null shape or sourceFile throws here.
        /// </summary>
        protected ShapeAndSourceFile(Shape shape, SourceFile sourceFile, string thumbnailPath, ShapeAndSourceFileValidationStatus validationStatus)
        {
            _shape = shape;
            _shape.PropertyChanged += OnContentPropertyChanged;
            _sourceFile = sourceFile;
            _sourceFile.PropertyChanged += OnContentPropertyChanged;
            _thumbnailPath = thumbnailPath;
            _validationStatus = validationStatus;
        }

        /// <summary>
        /// Built on first read and then reused, so every empty row is this one instance.
        /// </summary>
        public static ShapeAndSourceFile EmptyObject
        {
            get
            {
                if (_emptyObject == null)
                {
                    _emptyObject = new ShapeAndSourceFile(Shape.EmptyObject, SourceFile.EmptyObject, "", ShapeAndSourceFileValidationStatus.Invalid);
                }
                return _emptyObject;
            }
        }

        /// <summary>
        /// If either argument is its type's EmptyObject, thumbnailPath and validationStatus are
        /// dropped and the shared EmptyObject is returned. Setting ValidationStatus or
        /// ThumbnailPath on that result changes it for every holder.
        /// </summary>
        public static ShapeAndSourceFile Create(Shape shape, SourceFile sourceFile, string thumbnailPath, ShapeAndSourceFileValidationStatus validationStatus)
        {
            if (
                (shape == Shape.EmptyObject)
                ||
                (sourceFile == SourceFile.EmptyObject))
            {
                return EmptyObject;
            }
            else
            {
                return new ShapeAndSourceFile(shape, sourceFile, thumbnailPath, validationStatus);
            }
        }

        public SourceFile SourceFile
        {
            get
            {
                return _sourceFile;
            }
            private set
            {
                _sourceFile = value;
                OnPropertyChanged("SourceFile");
            }
        }

        public Shape Shape
        {
            get
            {
                return _shape;
            }
            private set
            {
                _shape = value;
                OnPropertyChanged("Shape");
            }
        }

        public ShapeAndSourceFileValidationStatus ValidationStatus
        {
            get
            {
                return _validationStatus;
            }
            set
            {
                _validationStatus = value;
                OnPropertyChanged("ValidationStatus");
            }
        }

        public string ThumbnailPath
        {
            get
            {
                return _thumbnailPath;
            }
            set
            {
                _thumbnailPath = value;
                OnPropertyChanged("ThumbnailPath");
            }
        }
    }
}
