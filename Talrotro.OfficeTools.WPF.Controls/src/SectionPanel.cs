/*
 * A headed section control: a header text with a horizontal separator to its right, and one UI
 * element below as the body. Its look comes from a control template that is parsed from XAML text
 * and applied in the constructor. The template's bindings to the templated parent tie the header
 * text, the header font size and the body to the three dependency properties. Because
 * ContentProperty names Content, a child element written inside the tag in XAML becomes the
 * section body.
 */
using System;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows;

namespace Talrotro.OfficeTools.WPF.Controls
{
    [ContentProperty("Content")]
    public class SectionPanel : Control
    {
		#region Dependency properties
		public static readonly DependencyProperty HeaderProperty =
					 DependencyProperty.Register("Header", typeof(string), typeof(SectionPanel),
					 new UIPropertyMetadata(null));

		/// <summary>
		/// Typed as int with a default of 11, so the header font size takes whole numbers only.
		/// </summary>
		public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(int), typeof(SectionPanel),
                         new UIPropertyMetadata(11));

		/// <summary>
		/// Typed as UIElement rather than object, so the body must be a visual element, not plain
		/// data.
		/// </summary>
		public static readonly DependencyProperty ContentProperty =
					 DependencyProperty.Register("Content", typeof(UIElement), typeof(SectionPanel),
					 new UIPropertyMetadata(null));
		#endregion Dependency properties
		#region Constructor

		public SectionPanel() : base()          
        {
            Initialize();
        }

		#endregion Constructor


		#region Properties

		public String Header
		{
			get { return (String)GetValue(HeaderProperty); }
			set
			{
				SetValue(HeaderProperty, value);
			}
		}
        public int HeaderFontSize
        {
            get { return (int)GetValue(HeaderFontSizeProperty); }
            set
            {
                SetValue(HeaderFontSizeProperty, value);
            }
        }

        public UIElement Content
		{
			get { return (UIElement)GetValue(ContentProperty); }
			set
			{
				SetValue(ContentProperty, value);
			}
		}

		#endregion Properties

		#region Reinitialization of the control

		private void Initialize()
		{
			// Template is set as a local value, which outranks a Template set by a Style, so a
			// style cannot replace this layout. ApplyTemplate then builds the visual tree at once.
			this.Template = GetTemplate();
			this.ApplyTemplate();
		}

        private ControlTemplate GetTemplate()
        {
			// The TextBlock comes first in the DockPanel and sits at the left; the Separator, as
			// last child, fills the remaining width. The bindings use RelativeSource
			// TemplatedParent, so they read this control's properties and not its DataContext.
			return (ControlTemplate)XamlReader.Parse(
				"<ControlTemplate" +
				"\r\n\t\t\t\t\txmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"" +
				"\r\n\t\t\t\t\txmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
                "\r\n                    <StackPanel Margin=\"0\" Orientation=\"Vertical\" VerticalAlignment=\"Stretch\" HorizontalAlignment=\"Stretch\">" +
				"\r\n                        <DockPanel VerticalAlignment=\"Top\" HorizontalAlignment=\"Stretch\">" +
                "\r\n                            <TextBlock Name=\"header\" Width=\"Auto\" Padding=\"0\" Margin=\"0,0,5,3\" " +
				"\r\n                                      VerticalAlignment=\"Center\" HorizontalAlignment=\"Left\" " +
				"\r\n                                      FontSize=\"{Binding Path=HeaderFontSize, RelativeSource={RelativeSource TemplatedParent}}\"" +
				"\r\n                                      Text=\"{Binding Path=Header, RelativeSource={RelativeSource TemplatedParent}}\"/>" +
                "\r\n                            <Separator Name=\"separator\" Padding=\"0\" Margin=\"0,3,0,0\" HorizontalAlignment=\"Stretch\" VerticalAlignment=\"Center\"/>" +
                "\r\n                        </DockPanel>" +
				"\r\n                        <ContentPresenter Content=\"{Binding Path=Content, RelativeSource={RelativeSource TemplatedParent}}\"/>" +
                "\r\n                    </StackPanel>                " +
                "\r\n                </ControlTemplate> "
				);
        }
		#endregion Reinitialization of the control

	}
}
