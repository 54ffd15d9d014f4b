using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public class EntranceMg : MonoBehaviour
{
    private void Awake()
    {
        DataAnalysis.Init();
        TraceLog.Init();

        GameObject A = new GameObject();
        A.name = "MG";
        A.AddComponent<NativeBridge>();

        SceneMG.Init();
        if (AppConst.IsDemo)
        {
            SceneMG.LoadSceneByName("DemoScene");
        }
        else
        {
            SceneMG.LoadSceneByName("CenterScene");
        }
    }
}
