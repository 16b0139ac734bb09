/*
 * Bundles an integer SNS type, input file paths and an integer gamma value into a bindable
 * Freezable message. Both integers default to 0 and the path array defaults to null.
 */
using System.Windows;

namespace GartaVia.Common.Messages
{
    class SNSUploadMessage : Freezable
    {
        public static readonly DependencyProperty SNSTypeProperty =
            DependencyProperty.Register("SNSType", typeof(int), typeof(SNSUploadMessage), new PropertyMetadata(0));

        /// <summary>
        /// The field names here differ from the registered names. Bindings must use InputFilePaths
        /// and InputGamma, which match the CLR properties below.
        /// </summary>
        public static readonly DependencyProperty InputFilePathProperty =
            DependencyProperty.Register("InputFilePaths", typeof(string[]), typeof(SNSUploadMessage), new PropertyMetadata());

        public static readonly DependencyProperty GammaProperty =
            DependencyProperty.Register("InputGamma", typeof(int), typeof(SNSUploadMessage), new PropertyMetadata(0));

        public int SNSType
        {
            get { return (int)GetValue(SNSTypeProperty); }
            set { SetValue(SNSTypeProperty, value); }
        }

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
        /// Returns a new SNSUploadMessage so that Freezable clones come out as this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SNSUploadMessage();
        }
    }
}
