/*
 * Message-plus-cause exception, which FileLoader.Load throws for a folder that does not exist, as
 * the tests check.
 */
using System;

namespace GartaVia.Common.Exceptions
{
    /// <summary>
    /// ファイル読み込みの失敗
    /// </summary>
    public class FileException : Exception
    {
        public FileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
