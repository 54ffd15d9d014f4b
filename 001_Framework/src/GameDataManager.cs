using UnityEngine;

/// <summary>
/// Session data shared by every scene. The "ARCore prompt handled" and "guide finished" flags are
/// kept in PlayerPrefs, so they outlast the session.
/// </summary>
public class GameDataManager
{
    public static ARMode m_ARMode = ARMode.None;
    public static string BoxID = "";
    public static string BoxShareTitle = "";
    public static string BoxShareContent = "";
    public static string UID = "";
    public static string Token = "";
    public static string RecordPath = "";
    /// <summary>
    /// The centre scene checks AR support and loads the configs only while this is set; leaving a
    /// box scene clears it.
    /// </summary>
    public static bool NeedCheck = true;

    private const string c_FinishARCoreKey = "FinishARCore";
    private const string c_GuideFinishKey = "GuideFinish";

    public static void FinishARCore()
    {
        PlayerPrefs.SetInt(c_FinishARCoreKey, 1);
    }

    public static bool IsFinishARCore()
    {
        return PlayerPrefs.GetInt(c_FinishARCoreKey) == 1;
    }

    public static void ClearFinishARCore()
    {
        PlayerPrefs.DeleteKey(c_FinishARCoreKey);
    }

    public static bool IsGuideFinish()
    {
        return PlayerPrefs.GetInt(c_GuideFinishKey) == 1;
    }
}
