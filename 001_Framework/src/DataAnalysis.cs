using Framework;
using UnityEngine;

/// <summary>
/// Scene statistics. Init makes the instance, so Instance is never null after it. Each scene entry
/// is queued on NetHttp as a form post to the stats server, without callbacks.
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
        WWWForm form = new WWWForm();
        form.AddField("UID", GameDataManager.UID);
        form.AddField("Scene", sceneName);
        form.AddField("ID", id);
        Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins.Visit(AppConst.DataAnalysisHttpPre + "SceneEnter", "Post", null, null, form);
    }
}
