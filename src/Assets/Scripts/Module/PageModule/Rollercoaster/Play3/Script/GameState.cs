//与RollercoasterPlay3GameManagerNode.playingStatu比较: 1画笔(编辑) 2橡皮擦
public static class GameState
{
    /// <summary>
    /// Compared with RollercoasterPlay3GameManagerNode.playingStatu; Update draws only while it
    /// equals edit.
    /// </summary>
    public const int edit = 1;
    public const int erase = 2;
}
