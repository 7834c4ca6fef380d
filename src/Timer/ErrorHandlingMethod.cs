namespace WelneLio.Timer
{
    public enum ErrorHandlingMethod
    {
        /// <summary>
        /// An update that throws is ignored and the updates go on.
        /// </summary>
        Ignore
    }
}
