/// <summary>
/// Three kinds of trigger: a click, a finished move or an enter button.
/// </summary>
public enum ModuleExecuteType {
    Click,
    MoveDone,
    EnterButton
}
