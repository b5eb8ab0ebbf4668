// Stand-in for outside namespaces that src only names in `using` lines (MoreMountains.Feedbacks, Ceto); a namespace needs one type to exist in the assembly.
namespace MoreMountains.Feedbacks { internal static class NamespaceAnchor { } }
namespace Ceto { internal static class NamespaceAnchor { } }
