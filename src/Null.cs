namespace WelneLio
{
    /// <summary>
    /// A signal with no value, used as IObservable&lt;Null&gt;.
    /// </summary>
    public struct Null
    {
    }
}
