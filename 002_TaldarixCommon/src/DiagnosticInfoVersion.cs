/*
 * Only one version exists: SonoLab10, value 0, which is also the default.
 */
namespace Taldarix.Common
{
    public enum DiagnosticInfoVersion
    {
        SonoLab10
    }
}
