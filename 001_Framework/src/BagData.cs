/*
 * Keeps one shared item bag and scene data in static fields and fills the bag from JSON responses.
 * SetBag builds a new Bag from a response whose code is "100". RefreshBag then sets every existing
 * item's count to zero and copies counts only for item ids already in the bag, so it never adds
 * items and needs SetBag to have run first. Both methods log any exception and return false on
 * failure or on any other code.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BagData : MonoBehaviour
{
    private static Bag myBag;
    public static MBJsonData SceneData;
    public static Bag MyBag
    {
        get
        {
            return myBag;
        }

        set
        {
            myBag = value;
        }
    }

    public static bool SetBag(string json)
    {
        try
        {
            bagInnet innetData = JsonMapper.ToObject<bagInnet>(json);
            // Any code other than "100" leaves the current bag unchanged and returns false.
            if (innetData.code == "100")
            {
                myBag = new Bag();
                for (int i = 0; i < innetData.list.Count; i++)
                {
                    // Item ids become string keys, so itemId 1001 is stored under "1001", the same
                    // form RefreshBag looks up.
                    myBag.SetItem(innetData.list[i].userCount,innetData.list[i].itemId.ToString());
                }

                return true;
            }
        }
        catch (Exception e)
        {
            TraceLog.Instance.Log($"(BagData.SetBag){e}", LogLevel.Error, true);
        }

        return false;
    }

    public static void SetSceneData(MBJsonData data)
    {
        SceneData = data;
    }

    public static bool RefreshBag(string json)
    {
        try
        {
            bagInnet innetData = JsonMapper.ToObject<bagInnet>(json);
            if (innetData.code == "100")
            {
                // Zeroing first means an item missing from the new list ends at 0 instead of
                // keeping its old count.
                foreach (var item in myBag.Dict)
                {
                    item.Value.Num = 0;
                }
                for (int i = 0; i < innetData.list.Count; i++)
                {
                    var itemId = innetData.list[i].itemId.ToString();
                    if (myBag.Dict.ContainsKey(itemId))
                    {
                        myBag.Dict[itemId].Num = innetData.list[i].userCount;
                    }
                }

                return true;
            }
        }
        catch (Exception e)
        {
            TraceLog.Instance.Log($"(BagData.RefreshBag){e}", LogLevel.Error, true);
        }

        return false;
    }

    private class bagInnet
    {
        public string code;
        public List<bagInnetItem> list;
    }

    private class bagInnetItem 
    {
        public int itemId;
        public int userCount;
    }


}
