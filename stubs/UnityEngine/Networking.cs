// Stand-in for Unity's UnityEngine.Networking namespace, imported by src but not used.
namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace
    {
    }
}
