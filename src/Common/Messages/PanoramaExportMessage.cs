/*
 * Bundles input file paths and an integer gamma value into a bindable Freezable message. The path
 * array defaults to null and the gamma to 0.
 */
using System.Windows;

namespace GartaVia.Common.Messages
{
    class PanoramaExportMessage : Freezable
    {
        /// <summary>
        /// The field names differ from the registered names. Bindings use the registered names
        /// InputFilePaths and InputGamma, which the CLR properties below match.
        /// </summary>
        public static readonly DependencyProperty InputFilePathProperty =
            DependencyProperty.Register("InputFilePaths", typeof(string[]), typeof(PanoramaExportMessage), new PropertyMetadata());

        public static readonly DependencyProperty GammaProperty =
            DependencyProperty.Register("InputGamma", typeof(int), typeof(PanoramaExportMessage), new PropertyMetadata(0));

        public string[] InputFilePaths
        {
            get { return (string[])GetValue(InputFilePathProperty); }
            set { SetValue(InputFilePathProperty, value); }
        }

        public int InputGamma
        {
            get { return (int)GetValue(GammaProperty); }
            set { SetValue(GammaProperty, value); }
        }

        /// <summary>
        /// Returns a new PanoramaExportMessage so that Freezable clones keep this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PanoramaExportMessage();
        }
    }
}
