/*
 * Describes one source file by full path, owner, last edit time and whether it is held in memory,
 * and raises a change notification on each property set. Create returns one shared EmptyObject for
 * an empty path and a new instance otherwise.
 */
using System;
using System.IO;

namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    public class SourceFile : ModelBase
    {
        private static SourceFile _emptyObject;

        private string _fullPath;
        private string _owner;
        private DateTime _lastEdit;
        private bool _inMemory;

        /// <summary>
        /// Protected, so code outside derived types must go through Create.
        /// </summary>
        protected SourceFile(string fullPath, string owner, DateTime lastEdit, bool inMemory = false)
        {
            _fullPath = fullPath;
            _owner = owner;
            _lastEdit = lastEdit;
            _inMemory = inMemory;
        }

        public static SourceFile EmptyObject
        {
            get
            {
                if (_emptyObject == null)
                {
                    _emptyObject = new SourceFile("", "", DateTime.MinValue, false);
                }
                return _emptyObject;
            }
        }

        /// <summary>
        /// Only the path decides emptiness: an empty path gives EmptyObject and the other arguments
        /// are ignored, while a null path throws on Length.
        /// </summary>
        public static SourceFile Create(string fullPath, string owner, DateTime lastEdit, bool inMemory = false)
        {
            if (fullPath.Length < 1)
            {
                return EmptyObject;
            }
            else
            {
                return new SourceFile(fullPath, owner, lastEdit, inMemory);
            }
        }

        public string FullPath
        {
            get
            {
                return _fullPath;
            }
            // Setting the path also raises FileName, since FileName is computed from it.
            set
            {
                _fullPath = value;
                OnPropertyChanged("FullPath");
                OnPropertyChanged("FileName");
            }
        }

        public string FileName
        {
            get
            {
                // Path.GetFileName keeps the part after the last separator, e.g.
                // C:\Reports\Q1.xlsx gives Q1.xlsx; an empty path gives an empty name.
                return Path.GetFileName(_fullPath);
            }
        }

        public string Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                OnPropertyChanged("Owner");
            }
        }

        public DateTime LastEdit
        {
            get
            {
                return _lastEdit;
            }
            set
            {
                _lastEdit = value;
                OnPropertyChanged("LastEdit");
            }
        }

        public bool InMemory
        {
            get
            {
                return _inMemory;
            }
            set
            {
                _inMemory = value;
                OnPropertyChanged("InMemory");
            }
        }
    }
}
