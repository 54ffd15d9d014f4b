/*
 * Holds app-wide static settings: a version string, a platform name, feature switches and URL
 * prefixes. The three server prefixes are properties that read IsRelease on every access, so
 * changing IsRelease at runtime switches them between the two hosts at once. The asset prefixes
 * are plain fields and do not depend on IsRelease.
 */
using UnityEngine;

public class AppConst : MonoBehaviour
{
    public static string Version = "3.3.1";
    /// <summary>
    /// Base address for the app's HTTP API, chosen from IsRelease each time it is read.
    /// </summary>
    public static string HttpPre
    {
        get
        {
            if (IsRelease)
            {
                return "https://gate.app.example/baby-app/";
            }
            else
            {
                return "http://gate.test.example/baby-app/";
            }
        }
    }

    /// <summary>
    /// 客户端配置文件地址
    /// </summary>
    public static string ConfigHttpPre
    {
        get
        {
            if (IsRelease)
            {
                return "http://config.example/";
            }
            else
            {
                return "http://stg.config.example:110/";
            }
        }
    }

    /// <summary>
    /// 数据统计地址
    /// </summary>
    public static string DataAnalysisHttpPre
    {
        get
        {
            if (IsRelease)
            {
                return "http://stats.example/";
            }
            else
            {
                return "http://stg.config.example:109/";
            }
        }
    }

    public static string Platform = "Android";
    /// <summary>
    /// 是否是正式服
    /// </summary>
    public static bool IsRelease = true;

    /// <summary>
    /// 是否本地log
    /// </summary>
    public static bool Loglocal = true;

    /// <summary>
    /// 是否是demo
    /// </summary>
    public static bool IsDemo = false;

    /// <summary>
    /// 引导资源url
    /// </summary>
    public static string GuideUrlPre = "http://cdn.example/video/app/";
    /// <summary>
    /// Has the same value as GuideUrlPre; ModelShowMG appends the model name plus ".png" to it to
    /// fetch the viewer's background image.
    /// </summary>
    public static string ModelBgUrlPre = "http://cdn.example/video/app/";
}
