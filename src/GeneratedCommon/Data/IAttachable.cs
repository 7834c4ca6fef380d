namespace GeneratedCommon.Data
{
    /// <summary>
    /// Called by the view that shows a model, when it starts and stops showing it.
    /// </summary>
    public interface IAttachable
    {
        void OnAttaching();
        void OnDetaching();
    }
}
