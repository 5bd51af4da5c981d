// Plain stand-in for the maker's framework packages that the game's files import and use nothing from, part of the
// working replacement written from the game's callers: Miroza.Lottery (Play1GameRunningNode.cs), Miroza.Document
// (ExploreCameraControl.cs), Miroza.Module.Palette (BaiKe*Node.cs), Miroza.Core (Play2UIPage.cs), Miroza.Framework
// (Play2*.cs), Miroza.Resource (LoginPage.cs), Miroza.Util (BaiKe*Node.cs), Miroza.Utils (ExplorePage.cs),
// Miroza.Sound (Explore*Manager.cs; the game's AudioManager is global), Miroza.LoadScene (Explore files).
namespace Miroza.Lottery
{
    internal static class LotteryNamespace
    {
    }
}

namespace Miroza.Document
{
    internal static class DocumentNamespace
    {
    }
}

namespace Miroza.Module.Palette
{
    internal static class PaletteNamespace
    {
    }
}

namespace Miroza.Core
{
    internal static class CoreNamespace
    {
    }
}

namespace Miroza.Framework
{
    internal static class FrameworkNamespace
    {
    }
}

namespace Miroza.Resource
{
    internal static class ResourceNamespace
    {
    }
}

namespace Miroza.Util
{
    internal static class UtilNamespace
    {
    }
}

namespace Miroza.Utils
{
    internal static class UtilsNamespace
    {
    }
}

namespace Miroza.Sound
{
    internal static class SoundNamespace
    {
    }
}

namespace Miroza.LoadScene
{
    internal static class LoadSceneNamespace
    {
    }
}
