/*
 * A text crumb that keeps its name apart from its displayed Text, so the bar can show "..." and
 * later restore the name from ItemName.
 */
using System.Windows;
using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public class BreadCrumbItem : TextBlock,IBreadCrumb
    {
        
        #region  Private Members
        private string _itemName;
        private Image _image;
        #endregion

        #region Constructor
        /// <summary>
        /// Text starts as the name; later ItemName changes do not update Text, and the image is
        /// only stored.
        /// </summary>
        public BreadCrumbItem(string itemName, Image image, double fontSize)
        {
            this._itemName = itemName;
            this.Text = this._itemName;
            this._image = image;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            FontSize = fontSize;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the itemName of the BreadCrumbItem
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }    
        }

        /// <summary>
        /// Gets/Sets the image of the BreadCrumbItem
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }
        #endregion

    }
}
