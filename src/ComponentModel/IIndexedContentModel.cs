/*
 * A settable position on a model, which ToIndexedArray fills in by array order.
 */
namespace WelneLio.ComponentModel
{
    public interface IIndexedContentModel
    {
        int Index { get; set; }
    }
}
