/*
 * Takes a screenshot by rendering the main camera into an off-screen texture of screen size,
 * reading the pixels back and encoding them as PNG. It saves the file under
 * persistentDataPath/screen, named by the current Unix time in seconds. Capture returns the saved
 * path, or an empty string when saving fails.
 */
using System;
using System.IO;
using UnityEngine;

public class ScreenCaptureUtil : MonoBehaviour
{
    /// <summary>
    /// Needs Camera.main to exist. It renders the camera once more into the texture rather than
    /// copying the frame already on screen, and resets the camera's target and the active render
    /// texture before returning.
    /// </summary>
    public static string Capture()
    {
        // 创建一个和屏幕一样大的rect
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // 创建一个渲染纹理Tex
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 3);
        // 获取摄像机
        Camera mainCamera = Camera.main;
        // 设置目标纹理为创建的纹理
        mainCamera.targetTexture = renderTexture;
        // 摄像机开始渲染
        mainCamera.Render();
        // 将管理纹理设置为当前正在用于渲染的纹理
        RenderTexture.active = renderTexture;
        // 生成一张原大小的2D纹理
        Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // 把猎区当前渲染的内容写入纹理
        screenShotTexture.ReadPixels(rect, 0, 0);
        // 上传纹理
        screenShotTexture.Apply();
        // 重置摄像机的目标纹理
        mainCamera.targetTexture = null;
        // 将活动渲染纹理设置为空场景的默认值
        RenderTexture.active = null;
        // 销毁创建的对象 防止内存泄漏
        Destroy(renderTexture);
        // 把屏幕截图编码为一个PNG 返回值是byte数组。
        byte[] bytes = screenShotTexture.EncodeToPNG();
        // Safe to destroy here because EncodeToPNG has already copied the pixels into the byte
        // array.
        Destroy(screenShotTexture);
        // Capture passes SaveFileByte's result straight back: a path on success, or an empty
        // string on null data or a failed write.
        return SaveFileByte( bytes );
    }

    public static string SaveFileByte(byte[] bytes)
    {
        string folderpath = Application.persistentDataPath + "/screen";
        if (!System.IO.Directory.Exists(folderpath))
        {
            System.IO.Directory.CreateDirectory(folderpath);
        }

        // 621355968000000000 is the tick count up to the Unix epoch, so subtracting it from the
        // UTC ticks leaves Unix time; TotalSeconds is then truncated to whole seconds.
        System.TimeSpan ts1 = new System.TimeSpan(DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L);
        long unixSeconds = (Int64)ts1.TotalSeconds;
        // Two captures within the same second get the same name, and File.Create overwrites the
        // earlier file.
        var path = Application.persistentDataPath + "/screen/" + unixSeconds.ToString() + ".png";

        if (bytes == null)
        {
            TraceLog.Instance.Log("截屏保存数据为空", LogLevel.Error);
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            // An empty string tells the caller that nothing was saved.
            return "";
        }

        try
        {
            using (var fs = System.IO.File.Create(path))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
            TraceLog.Instance.Log(string.Format("截屏了一张照片: {0}", path), LogLevel.Trace);
        }
        catch (System.Exception e)
        {
            string error = ("SAVE_FILE_FAIL:[" + e.Message + "], path:" + path);
            //删除无效文件（save过程中中断导致的无效文件，用于功能逻辑判定）
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            //删除无效文件（save过程中中断导致的无效文件，用于功能逻辑判定）
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            TraceLog.Instance.Log(error, LogLevel.Error);

            // Same failure signal as the null case, after any partial file has been removed.
            return "";
        }

        return path;
    }

}
