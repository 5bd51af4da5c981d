// Plain stand-in for the UnityPaint package's namespace Prototype.UnityPaint, part of the stand-ins written from the
// game's callers: BaiKeActiveEntryNode.cs and BaiKeEntryInfoNode.cs import it and use nothing from it.
namespace Prototype.UnityPaint
{
    internal static class UnityPaintNamespace
    {
    }
}
