/*
 * Two reachability states; NotReachable is the enum's default value.
 */
namespace WelneLio.Common
{
    public enum NetworkReachability
    {
        NotReachable,
        Reachable
    }
}
