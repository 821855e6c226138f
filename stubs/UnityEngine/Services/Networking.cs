// Stand-in for UnityEngine.Networking (Unity is not available here): the scripts only import the namespace.
namespace UnityEngine.Networking
{
	internal static class NamespaceAnchor { }
}
