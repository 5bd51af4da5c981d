// Plain stand-in for the Steer2D package's namespaces (Steer2D, Steer2D.DataManager, Steer2D.DataManager.Epsolike),
// part of the stand-ins written from the game's callers: LoginPage.cs imports them and uses nothing from them.
namespace Steer2D
{
    internal static class Steer2DNamespace
    {
    }
}

namespace Steer2D.DataManager
{
    internal static class DataManagerNamespace
    {
    }
}

namespace Steer2D.DataManager.Epsolike
{
    internal static class EpsolikeNamespace
    {
    }
}
