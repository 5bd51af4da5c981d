// Plain stand-in for the Spine runtime's namespace Spine.Unity (skeleton animation), part of the stand-ins written
// from the game's callers: ExplorePage.cs imports it and uses nothing from it.
namespace Spine.Unity
{
    internal static class SpineUnityNamespace
    {
    }
}
