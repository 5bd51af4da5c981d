/// <summary>
/// Plain value record of one level: id, finish flag, rank, record text and a tutorial flag held as
/// an int.
/// </summary>
public struct PlayLevelData
{
    public string Id;
    public bool IsFinish;
    public int Rank;
    public string RecordData;
    public int IsFinishTutorial;
}
