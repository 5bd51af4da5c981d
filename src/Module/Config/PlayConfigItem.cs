/// <summary>
/// Config row for one play; res is the scene to load and name the page to open.
/// </summary>
public struct PlayConfigItem
{
    public int id;
    public string name;
    public string res;
    public int count;
    public bool showStar;
}
