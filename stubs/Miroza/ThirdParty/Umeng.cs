// Plain stand-in for the Umeng analytics SDK's namespace Umeng, part of the stand-ins written from the game's callers:
// Play2UI.cs, Play2SelectNode.cs and Play2Result.cs import it and use nothing from it.
namespace Umeng
{
    internal static class UmengNamespace
    {
    }
}
