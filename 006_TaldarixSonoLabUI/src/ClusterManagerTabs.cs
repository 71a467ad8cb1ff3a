/*
 * Names five tab positions, numbered 0 to 4 in declaration order.
 */
namespace Taldarix.SonoLab.UI
{
    public enum ClusterManagerTabs
    {
        Cluster,
        Test,
        Schedule,
        History,
        Admin
    }
}
