namespace GeneratedCommon.Api
{
    /// <summary>
    /// The default member, None, marks an error as not to be shown.
    /// </summary>
    public enum ApplicationErrorType
    {
        None,
        Error
    }
}
