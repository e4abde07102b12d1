/*
 * A small control, left-aligned and vertically centred, whose only content is an 8 by 8 arrow
 * image with a 5 pixel margin. The image source follows IsEnabled: the arrow turns grey when the
 * control is disabled and changes back when it is enabled again. ItemName is worked out from Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace Talrotro.OfficeTools.WPF.Controls
{
    public class ConnectorItem : ContentControl, IBreadCrumb
    {
        private Image _image;

        public ConnectorItem()
        {
            _image = new Image();
            // The arrow images are resources of this assembly, whatever application hosts it.
            _image.Source = new BitmapImage(new Uri("pack://application:,,,/Talrotro.OfficeTools.WPF.Controls;component/Images/bb_excel_pane_arrowicon.png"));
            _image.Width = 8;
            _image.Height = 8;
            _image.Margin = new Thickness(5);
            Content = _image;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Center;
            // Only changes to IsEnabled swap the image. The constructor always starts with the
            // coloured arrow, which stays until IsEnabled next changes.
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(ConnectorItem_IsEnabledChanged);
        }

        public string ItemName
        {
            get
            {
                // With Tag 3 this returns ConnectorItem-3, and with no Tag it returns the bare
                // prefix.
                if (Tag != null)
                {
                    return "ConnectorItem-" + Tag;
                }

                return "ConnectorItem";
            }
            // The name is derived from the Tag, so an assigned value is ignored.
            set { }
        }

        public Image Image { get { return _image; } }

        private void ConnectorItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsEnabled value as a boxed bool. Each change builds a fresh
            // BitmapImage from the pack URI.
            if ((bool)e.NewValue)
            {
                _image.Source = new BitmapImage(new Uri("pack://application:,,,/Talrotro.OfficeTools.WPF.Controls;component/Images/bb_excel_pane_arrowicon.png"));
            }
            else
            {
                _image.Source = new BitmapImage(new Uri("pack://application:,,,/Talrotro.OfficeTools.WPF.Controls;component/Images/bb_excel_pane_arrowicon_grey.png"));
            }
        }
    }
}
