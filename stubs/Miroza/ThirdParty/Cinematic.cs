// Plain stand-in for the namespace Cinematic (a cut-scene package), part of the stand-ins written from the game's
// callers: TipBallEventCollector.cs imports it and uses nothing from it.
namespace Cinematic
{
    internal static class CinematicNamespace
    {
    }
}
