/// <summary>
/// The editor's states. EditorMG raises them through GState as ints and MBUIMG switches on
/// SCENE_STATE, so both names hold the same values.
/// </summary>
public enum SCENE_STATE
{
    LOADING_SCENE,
    PART_NORMAL,
    LOADING_MODEL,
    PART_SELECT,
}

public static class GState
{
    public const int Load = (int)SCENE_STATE.LOADING_SCENE;
    public const int LoadEnd = (int)SCENE_STATE.PART_NORMAL;
    public const int Normal = (int)SCENE_STATE.LOADING_MODEL;
    public const int Select_Part = (int)SCENE_STATE.PART_SELECT;
}
