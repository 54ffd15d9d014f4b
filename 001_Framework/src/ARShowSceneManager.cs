/// <summary>
/// Set by SceneMG before it loads the real AR scene. ShowType 0 shows one model, 1 is level use.
/// </summary>
public class ARShowSceneManager
{
    public static int ShowType;
    public static string ShowModelName;
}
