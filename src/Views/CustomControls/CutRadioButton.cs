/*
 * Defines a RadioButton that carries a title string and two image sources as dependency
 * properties, so a style or template can bind to them. All three are registered once in the static
 * constructor with default metadata, which means null defaults and no change callbacks. The CLR
 * properties only wrap GetValue and SetValue. XAML and bindings use the dependency properties
 * directly, so any extra logic placed in the wrappers would be skipped.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace GartaVia.Views.CustomControls
{
    /// <summary>
    /// カスタムより
    /// </summary>
    public class CutRadioButton : RadioButton
    {
        /// <summary>
        /// Assigned in the static constructor, which runs before any instance exists, so the
        /// wrappers below never see a null field.
        /// </summary>
        public static readonly DependencyProperty CutTitleProperty;
        public static readonly DependencyProperty CutOffImageSourceProperty;
        public static readonly DependencyProperty CutOnImageSourceProperty;
        static CutRadioButton()
        {
            CutTitleProperty
                = DependencyProperty.Register("CutTitle",
                    typeof(string),
                    typeof(CutRadioButton),
                    new PropertyMetadata()
                    );

            CutOffImageSourceProperty
                = DependencyProperty.Register("CutOffImageSource",
                    typeof(ImageSource),
                    typeof(CutRadioButton),
                    new PropertyMetadata()
                    );
            
            CutOnImageSourceProperty
                = DependencyProperty.Register("CutOnImageSource",
                    typeof(ImageSource),
                    typeof(CutRadioButton),
                    new PropertyMetadata()
                    );
            
            // Makes WPF look up the default style keyed by CutRadioButton in the theme resources,
            // instead of the style keyed by RadioButton.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CutRadioButton),
                new FrameworkPropertyMetadata(typeof(CutRadioButton)));
        }

        /// <summary>
        /// Title
        /// </summary>
        public string CutTitle
        {
            get
            {
                return (string)this.GetValue(CutTitleProperty);
            }
            set
            {
                this.SetValue(CutTitleProperty, value);
            }
        }

        public ImageSource CutOffImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(CutOffImageSourceProperty);
            }
            set
            {
                this.SetValue(CutOffImageSourceProperty, value);
            }
        }

        public ImageSource CutOnImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(CutOnImageSourceProperty);
            }
            set
            {
                this.SetValue(CutOnImageSourceProperty, value);
            }
        }
    }
}
