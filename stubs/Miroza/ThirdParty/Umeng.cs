// Plain stand-in for the Umeng analytics SDK's namespace Umeng, part of the stand-ins written from the game's callers:
// Play2UIOperateNode.cs, Play2SelectNode.cs and Play2ResultNode.cs import it and use nothing from it.
namespace Umeng
{
    internal static class UmengNamespace
    {
    }
}
