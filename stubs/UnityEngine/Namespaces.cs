// Stand-in for the Unity engine: namespaces the scripts name in `using` lines and use nothing of.
namespace UnityEngine.UI { internal static class Placeholder { } }
namespace UnityEngine.EventSystems { internal static class Placeholder { } }
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
