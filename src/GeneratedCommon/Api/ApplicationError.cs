namespace GeneratedCommon.Api
{
    /// <summary>
    /// What an exception is shown to the user as; null where an exception is not mapped.
    /// </summary>
    public class ApplicationError
    {
        public ApplicationErrorType Type { get; set; }
        public string Message { get; set; }
    }
}
