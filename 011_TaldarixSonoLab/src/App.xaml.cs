/*
 * Plugs the R230Application variant into the shared ApplicationBase by overriding its factory
 * method; App.xaml declares this same class.
 */
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Service;
using Unity;
using Unity.Lifetime;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ApplicationBase
    {
        protected override SonoLabApplication CreateSonoLabApplication()
        {
            // Each call builds a fresh instance; nothing here caches it.
            return new R230Application();
        }
    }
}
