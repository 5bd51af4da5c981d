/// <summary>
/// Four states a step point can be in, from Unpass to Finish.
/// </summary>
public enum StepPointState
{
    Unpass,
    Pass,
    Ready,
    Finish
}
