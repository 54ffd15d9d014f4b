/*
 * Gathers scene switching into static methods. Each loader stores its argument in a static field
 * of the target scene's class or of GameDataManager, then loads the scene synchronously by name,
 * so the receiving scene reads its input from that field. Load picks the virtual or real AR scene
 * from GameDataManager.m_ARMode. Init creates one persistent SceneMG object if none named
 * "SceneMG" exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 界面跳转管理
/// </summary>
public class SceneMG : MonoBehaviour
{
    public static void Init()
    {
        // The lookup is by name and DontDestroyOnLoad keeps the first object alive, so calling
        // Init again, even after a scene change, creates no second one.
        if (GameObject.Find("SceneMG") == null)
        {
            GameObject t = new GameObject();
            t.name = "SceneMG";
            t.AddComponent<SceneMG>();
            DontDestroyOnLoad(t);
        }
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="showType">0 单个物体 1 关卡使用</param>
    public static void Load(int showType,string modelName)
    {
        // Both AR scenes take the same pair of values. If the mode is neither Virtual nor Real,
        // only an error is logged and no scene loads.
        if (GameDataManager.m_ARMode == ARMode.Virtual)
        {
            TraceLog.Instance.Log("进入虚拟AR", LogLevel.Trace, true);
            ARVituralManager.ShowType = showType;
            ARVituralManager.ShowModelName = modelName;
            SceneManager.LoadScene("ARVituralScene");
        }
        else if (GameDataManager.m_ARMode == ARMode.Real)
        {
            TraceLog.Instance.Log("进入真实AR", LogLevel.Trace, true);
			ARShowSceneManager.ShowType = showType;
			ARShowSceneManager.ShowModelName = modelName;
			SceneManager.LoadScene("ARShowScene");
        }
        else
        {
            TraceLog.Instance.Log("流程有问题", LogLevel.Error, true);
        }
    }

    /// <summary>
    /// ar场景
    /// </summary>
    public static void LoadScene()
    {
        Load(1, "");
    }

    /// <summary>
    /// 加载单个ar场景
    /// </summary>
    public static void LoadSingleARScene(string name)
    {
		Load(0, name);
	}

	/// <summary>
	/// 加载场景
	/// </summary>
	public static void LoadSceneByName(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// 加载单独模型展示场景
    /// </summary>
    /// <param name="modelName">模型名称</param>
    public static void LoadModelShowScene(string modelName)
    {
        ModelShowMG.ShowModelName = modelName;
        SceneManager.LoadScene("ModelShowScene");
    }

    /// <summary>
    /// 展示别人的ar结果
    /// </summary>
    public static void LoadOtherARBox(string uuid)
    {
        AROtherBoxScene.UUID = uuid;
        SceneManager.LoadScene("AROtherBoxScene");
    }

    /// <summary>
    /// 3D阅读音乐盒
    /// </summary>
    public static void LoadReadMusicBox(string boxID)
    {
        // The four music-box loaders share GameDataManager.BoxID and differ only in the scene they
        // open.
        GameDataManager.BoxID = boxID;
        SceneManager.LoadScene("MBReadScene");
    }

    /// <summary>
    ///3D编辑音乐盒
    /// </summary>
    public static void LoadEditorMusicBox(string boxID)
    {
        GameDataManager.BoxID = boxID;
        SceneManager.LoadScene("MBEditor");
    }

	public static void LoadARMusicBox(string boxID)
	{
		GameDataManager.BoxID = boxID;
		SceneManager.LoadScene("ARShowMusicBoxScene");
	}

    /// <summary>
    /// 3D盲盒
    /// </summary>
    public static void LoadVituralMusicBox(string boxID)
    {
        GameDataManager.BoxID = boxID;
        SceneManager.LoadScene("ARVituralMusicBoxScene");
    }
}
