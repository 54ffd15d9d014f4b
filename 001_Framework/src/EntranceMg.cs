/*
 * Boots the app: it starts analytics and logging, creates the "MG" object hosting NativeBridge
 * that scenes later find by name, then loads the demo or center scene.
 */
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

        GameObject go = new GameObject();
        go.name = "MG";
        go.AddComponent<NativeBridge>();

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
