// Plain stand-in for the namespace ExploreExtensions (mesh helpers of the Explore part), part of the stand-ins written
// from the game's callers: MeshTool.cs imports it and uses nothing from it (its UMeshGenerator is the game's own).
namespace ExploreExtensions
{
    internal static class ExploreExtensionsNamespace
    {
    }
}
