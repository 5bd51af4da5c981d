// Plain stand-in for the Pico VR SDK's namespace Pvr_UnitySDKAPI, part of the stand-ins written from the game's
// callers: BaiKeEntryInfoNode.cs imports it and uses nothing from it.
namespace Pvr_UnitySDKAPI
{
    internal static class PvrNamespace
    {
    }
}
