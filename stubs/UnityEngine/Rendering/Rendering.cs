// Stand-in for the UnityEngine.Rendering namespace (Unity engine), written for this project: a using of it compiles, nothing in it is called.
namespace UnityEngine.Rendering
{
    static class NamespaceMarker { }
}
