/// <summary>
/// Set by SceneMG before it loads the scene that shows another user's AR result.
/// </summary>
public class AROtherBoxScene
{
    public static string UUID;
}
