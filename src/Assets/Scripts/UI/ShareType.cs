/// <summary>
/// Lists four share sources: Play1, Play2, Play3 and ExploreFree.
/// </summary>
public enum ShareType
{
    Play1,
    Play2,
    Play3,
    ExploreFree
}
