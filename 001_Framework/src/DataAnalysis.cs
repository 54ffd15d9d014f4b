/// <summary>
/// Scene statistics. Init makes the instance, so Instance is never null after it; reporting comes
/// with the network work.
/// </summary>
public class DataAnalysis
{
    private static DataAnalysis s_Instance;
    public static DataAnalysis Instance
    {
        get { return s_Instance; }
    }

    public static void Init()
    {
        if (null == s_Instance)
            s_Instance = new DataAnalysis();
    }

    public void SceneEnter(string sceneName, int id)
    {
    }
}
