/*
 * Checks a key and name against a remote URL once, when the component wakes. If the check does not
 * pass, it hides the objects registered as "MG" and "Objects" through the SingleGO singleton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using Framework;

public class LisenceMG : MonoBehaviour
{
    public string Key = "";

    public string Url = "";

    public string Name = "";

    void Awake()
    {
        StartCoroutine("Query");
    }


    IEnumerator Query()
    {
        WWWForm form = new WWWForm();
        form.AddField("许可", Key);
        form.AddField("名称", Name);
        using (UnityWebRequest _Web = UnityWebRequest.Post(Url, form))
        {
            yield return _Web.SendWebRequest();
            int tError = 0;
            // Starts as failed. Only a successful request whose JSON ErrorCode parses to 0 clears
            // it, so a network error or a nonzero code also hides the objects.
            bool tFinded = true;
            if (_Web.result == UnityWebRequest.Result.Success && int.TryParse(JsonMapper.ToObject(_Web.downloadHandler.text)["ErrorCode"].ToString(), out tError) && 0 == tError)
            {
                tFinded = false;
            }
            if (tFinded)
            {
                Single<SingleGO, NewCreator<SingleGO>>.Ins.Get("MG").SetActive(false);
                Single<SingleGO, NewCreator<SingleGO>>.Ins.Get("Objects").SetActive(false);
            }
        }
    }
}
