// Stands in for namespaces the scripts only name in `using` lines (Anti-Cheat Toolkit, Prime31 ZestKit):
// an empty namespace is not carried across assemblies, so each holds one internal marker type.
namespace CodeStage.AntiCheat.ObscuredTypes { internal static class Marker { } }
namespace Prime31.ZestKit { internal static class Marker { } }
