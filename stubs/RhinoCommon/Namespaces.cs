// Stand-in for RhinoCommon: src/ names the namespaces Rhino.Collections and Rhino.Render in using directives only.
namespace Rhino.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace Rhino.Render
{
    internal static class NamespaceMarker
    {
    }
}
