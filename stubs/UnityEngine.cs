// Stand-in for the Unity engine: only the base class that plugins derive from.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }
}
