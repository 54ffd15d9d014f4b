/*
 * Fills one row of the purchase list. It loads the item's icon into the "icon" child through an
 * IconCtrl, adding that component if missing, then writes the name, unit price and total price
 * into the named Text children.
 */
using UnityEngine;
using UnityEngine.UI;
public class MBBuyListUiItem : MonoBehaviour
{

    public void SetItem(ItemConfig ic,string uPrice,string price)
    {
        Transform wpicon = transform.Find("icon_bg").Find("icon");
        string strIcon = "https://media.musicbox.example/image/default/" + ic.Icon;
        IconCtrl ctl = wpicon.gameObject.GetComponent<IconCtrl>();
        if (ctl == null)
        {
            ctl = wpicon.gameObject.AddComponent<IconCtrl>();
        }
        ctl.LoadIconByUrl(strIcon);
       transform.Find("name").gameObject.GetComponent<Text>().text = ic.Name;
        transform.Find("uPrice").gameObject.GetComponent<Text>().text = uPrice;
        transform.Find("price").gameObject.GetComponent<Text>().text = price;
    }
}
