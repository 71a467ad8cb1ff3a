/*
 * The Cluster Manager's start: plugs ClusterManagerApplication into the shared ApplicationBase, as SonoLab's App
 * plugs in R230Application.
 */
namespace Taldarix.SonoLab.ClusterManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ApplicationBase
    {
        protected override SonoLabApplication CreateSonoLabApplication()
        {
            return new ClusterManagerApplication();
        }
    }
}
