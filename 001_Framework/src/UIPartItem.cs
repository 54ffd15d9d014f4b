/*
 * Binds one bag entry to a scroll-view cell. InitItem picks drag or click input from the config's
 * IconCtlMode, and SetItem fills name, count, icon and the animation mark, running again on each
 * EditorMG UI update. Both input paths end in create, which checks EditorMG.CanAdd, then hands the
 * entry to PreItem, asking for confirmation first for a platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPartItem : MonoBehaviour
{
    private BagItem _item;

    public void InitItem(BagItem item)
    {
        // Subscribes before the first SetItem; OnDestroy removes the handler when the cell is
        // destroyed.
        EditorMG._g_UpdateUI += SetItem;

        _item = item;
        if (item.ItemConfig.IconCtlMode == "DragIcon")
        {
            // A drag passes the drop position; a click passes Vector3.zero.
            gameObject.AddComponent<DragIcon>().OnEndFunc = GetDargEnd;
        }
        else
        {
            gameObject.AddComponent<ClickIcon>().OnClickFunc = GetClickEnd;
        }

        SetItem();
    }

    private void OnDestroy()
    {
        EditorMG._g_UpdateUI -= SetItem;
    }

    private void SetItem()
    {
        // The name, num, icon and mark_ani children are found by name, so each must exist in the
        // cell prefab.
        Text _name = transform.Find("name").GetComponent<Text>();
        Text _state = transform.Find("num").GetComponent<Text>();
        Transform iconball = transform.Find("icon");

        string url = "https://video.example/image/default/" + _item.ItemConfig.Icon;
        // An existing IconCtrl is reused on later refreshes instead of adding another.
        IconCtrl ic = iconball.gameObject.GetComponent<IconCtrl>();
        if (ic == null)
        {
            ic = iconball.gameObject.AddComponent<IconCtrl>();
        }
        ic.LoadIconByUrl(url);

        _name.text = _item.ItemConfig.Name;
        _state.text = _item.Num.ToString();

        // Reads AnimMarks[0], so the array needs at least one entry; a value of 1 shows the mark.
        transform.Find("mark_ani").gameObject.SetActive((_item.ItemConfig.AnimMarks[0] == 1));
    }

    public void GetDargEnd(Vector3 v3)
    {
        create(v3);
    }

    public void GetClickEnd()
    {
        create(Vector3.zero);
    }

    private void create(Vector3 v3)
    {
        // "ok" proceeds, "null" gives no feedback, and any other string is shown as the tip text.
        string str = EditorMG.Self.CanAdd(_item);
        if (str == "ok")
        {
            if (_item.ItemConfig.Sort == "Platform")
            {
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("提示", "更换底座将清除所有已编辑的场景，是否继续?", "是", "否", delegate
                {
                    PreItem.SetPreItem(_item, v3);
                }, null);
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
            }
            else
            {
                PreItem.SetPreItem(_item, v3);
            }
        }
        else
        {
            if (str != "null")
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowTipWindow(str, 3);
        }

    }

}
