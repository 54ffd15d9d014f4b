/// <summary>
/// Set by SceneMG before it loads the virtual AR scene. ShowType 0 shows one model, 1 is level use.
/// </summary>
public class ARVituralManager
{
    public static int ShowType;
    public static string ShowModelName;
}
