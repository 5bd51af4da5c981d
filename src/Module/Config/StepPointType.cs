/// <summary>
/// Eight kinds of step point, from Start to Explore.
/// </summary>
public enum StepPointType
{
    Start,
    Empty,
    Play,
    Class,
    Wiki,
    Test,
    Box,
    Explore
}
