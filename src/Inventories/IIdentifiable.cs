/*
 * Exposes a read-only string Id that identifies an item.
 */
namespace WelneLio.Inventories
{
    public interface IIdentifiable
    {
        string Id { get; }
    }
}
