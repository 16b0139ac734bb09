namespace GartaVia.Common.Messages
{
    public class SNSUploadMessage
    {
        /// <summary>
        /// Expected values are 1 and 2; any other value makes the upload action return without
        /// doing anything.
        /// </summary>
        public int SNSType { get; set; }
        public string[] InputFilePaths { get; set; }
        public int InputGamma { get; set; }
    }
}
