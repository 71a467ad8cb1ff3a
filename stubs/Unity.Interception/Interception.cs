// Stand-in for the Unity.Interception package, which NuGet does not serve here: a plain container extension that lets registration proceed; call handlers are not woven in.
using Unity.Extension;

namespace Unity.Interception
{
    public class Interception : UnityContainerExtension
    {
        protected override void Initialize()
        {
        }
    }
}
