/*
 * Immutable record of one shape, built only through Create or EmptyObject. Create sends an empty
 * id to one lazily built shared instance, so all empty shapes are the same reference. Any other id
 * gets a new object each call.
 */
namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    /// <summary>
    /// One linked shape of the document; an empty id yields the shared EmptyObject.
    /// </summary>
    public class Shape : ModelBase
    {
        private static Shape _emptyObject;

        /// <summary>
        /// Protected, so outside code must go through Create or EmptyObject; subclasses can still
        /// call it.
        /// </summary>
        protected Shape(string shapeID, string shapeName, int slideNumber, string originalThumbnailPath)
        {
            ShapeID = shapeID;
            ShapeName = shapeName;
            SlideNumber = slideNumber;
            OriginalThumbnailPath = originalThumbnailPath;
        }

        public static Shape EmptyObject
        {
            get
            {
                if (_emptyObject == null)
                {
                    _emptyObject = new Shape("", "", 0, "");
                }
                return _emptyObject;
            }
        }

        public static Shape Create(string shapeID, string shapeName, int slideNumber, string originalThumbnailPath)
        {
            // A null shapeID throws NullReferenceException here. Only "" maps to EmptyObject; a
            // one-character id such as "7" already gets its own Shape.
            if (shapeID.Length < 1)
            {
                return EmptyObject;
            }
            return new Shape(shapeID, shapeName, slideNumber, originalThumbnailPath);
        }

        /// <summary>
        /// All four setters are private and only the constructor assigns them, so a Shape never
        /// changes after it is built.
        /// </summary>
        public string ShapeID { get; private set; }

        public string ShapeName { get; private set; }

        public int SlideNumber { get; private set; }

        public string OriginalThumbnailPath { get; private set; }
    }
}
