using System;

namespace GeneratedCommon.Api
{
    /// <summary>
    /// An error meant for the user, reported with its own Type and Message.
    /// </summary>
    public class ApplicationException : Exception
    {
        public ApplicationErrorType Type { get; }

        public ApplicationException(ApplicationErrorType type, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Type = type;
        }
    }
}
