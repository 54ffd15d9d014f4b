/*
 * Shows a remote image on this object's RawImage and caches the downloaded bytes on disk, in a
 * file under persistentDataPath/textures named by the URL's hash code. LoadIconByUrl finds or adds
 * the RawImage. If a cache file exists, it loads that file at once through SetDynTexture and
 * LoadFileBytes. Otherwise it raises a flag, and Update starts the RequestIcon coroutine on the
 * first frame the object is active. RequestIcon shows the downloaded image and then writes it with
 * SaveFileByte, so the next load reads it from disk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IconCtrl : MonoBehaviour
{
    public string IconUrl;

    private RawImage raw_image;

    /// <summary>
    /// Set by LoadIconByUrl when nothing is cached; Update clears it before it starts the
    /// coroutine, so each call triggers at most one request.
    /// </summary>
    private bool needDownload = false;
    /// <summary>
    /// Call this before the other methods, since raw_image is assigned only here.
    /// </summary>
    public void LoadIconByUrl(string url)
    {
        IconUrl = url;
        raw_image = this.transform.gameObject.GetComponent<RawImage>();
        if(raw_image == null)
        {
            raw_image = this.transform.gameObject.AddComponent<RawImage>();
        }
        if(DynIconHaveExist() == true)
        {
            needDownload = false;
            SetDynTexture();
        }
        else
        {
            needDownload = true;
        }
    }

    private void Update()
    {
        // StartCoroutine cannot run on an inactive object, so the download waits for the first
        // frame the object is active.
        if(this.gameObject.activeSelf && needDownload == true)
        {
            needDownload = false;
            StartCoroutine(RequestIcon());
        }
    }

    public IEnumerator RequestIcon()
    {
        
        using (UnityWebRequest iconRequest = UnityWebRequest.Get(IconUrl))
        {
            iconRequest.timeout = 5;
            yield return iconRequest.SendWebRequest();
            // On failure the previous texture stays and nothing is cached, so a later
            // LoadIconByUrl tries the download again.
            if (iconRequest.result != UnityWebRequest.Result.Success)
            {
                TraceLog.Instance.Log(IconUrl + " download error : " + iconRequest.error, LogLevel.Error);
                yield break;
            }
            byte[] results = iconRequest.downloadHandler.data;
            // The 0x0 size is a placeholder; LoadImage resizes the texture to the decoded image's
            // dimensions.
            Texture2D t = new Texture2D(0, 0);
            t.LoadImage(results);
            raw_image.texture = t;

            // The boolean result is ignored: if the write fails the icon is still shown, but it
            // will be downloaded again next time.
            SaveFileByte(results);
        }
    }


    public bool DynIconHaveExist()
    {
        // The hash is written as decimal text and may carry a minus sign, e.g. "-1234";
        // SaveFileByte and LoadFileBytes build the same name, so all three must change together.
        string fileName = IconUrl.GetHashCode().ToString();
        if (System.IO.File.Exists(Application.persistentDataPath + "/textures/" + fileName))
            return true;
        return false;

    }

    public void SetDynTexture()
    {

        byte[] resultIconbyte = LoadFileBytes();
        Texture2D t = new Texture2D(0, 0);
        t.LoadImage(resultIconbyte);
        raw_image.texture = t;
    }

    public bool SaveFileByte(byte[] bytes)
    {
        string folderpath = Application.persistentDataPath + "/textures";
        if (!System.IO.Directory.Exists(folderpath))
        {
            System.IO.Directory.CreateDirectory(folderpath);
        }

        string fileName = IconUrl.GetHashCode().ToString();

        var path = Application.persistentDataPath + "/textures/" + fileName;

        // Null bytes mean "drop the cache entry": any existing file is deleted and the call counts
        // as success.
        if (bytes == null)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            return true;
        }

        try
        {
            using (var fs = System.IO.File.Create(path))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
        }
        catch (System.Exception e)
        {
            // If the file was half written, it is removed so DynIconHaveExist cannot later report
            // it as cached.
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

            return false;
        }

        return true;
    }

    public byte[] LoadFileBytes()
    {
        string fileName = IconUrl.GetHashCode().ToString();

        string path = Application.persistentDataPath + "/textures/" + fileName;
        if (System.IO.File.Exists(path))
        {
            return System.IO.File.ReadAllBytes(path);
        }

        // Null when the file is missing; SetDynTexture is only reached after DynIconHaveExist has
        // confirmed the file.
        return null;
    }

    
}
