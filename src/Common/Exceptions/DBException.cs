/*
 * Exception that adds nothing to Exception except a constructor taking a message and the causing
 * exception as InnerException.
 */
using System;

namespace GartaVia.Common.Exceptions
{
    /// <summary>
    /// データベース操作の失敗
    /// </summary>
    public class DBException : Exception
    {
        public DBException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
