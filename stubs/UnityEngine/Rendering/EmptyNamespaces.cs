// Stand-in for Unity namespaces that src only names in `using` lines (UnityEngine.Animations, .Serialization, .Assertions, Unity); a namespace needs one type to exist.
namespace UnityEngine.Animations { internal static class NamespaceAnchor { } }
namespace UnityEngine.Serialization { internal static class NamespaceAnchor { } }
namespace UnityEngine.Assertions { internal static class NamespaceAnchor { } }
namespace Unity { internal static class NamespaceAnchor { } }
