/*
 * A confirmation dialog listing the parts a save needs to buy. Show parses the buy list JSON,
 * shows the balance and amount due, picks the buy or charge button by comparing them, and rebuilds
 * one row for each item that has a local config. It returns false if anything throws. The save
 * JSON is kept so On_Buy can hide the dialog, show loading and send it through
 * EditorMG.UploadSave; On_Charge calls the native payment bridge instead.
 */
using Framework;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
public class MBUIBuyPartList : MonoBehaviour
{
    private static MBUIBuyPartList self;
    public static MBUIBuyPartList Self
    {
        get
        {
            return self;
        }
    }
    public GameObject btn_buy;
    public GameObject btn_charge;
    public Text totlePrice;
    public Text balance;
    public ScrollRect _View;
    string json;
    void Awake()
    {
        self = this;
        gameObject.SetActive(false);
    }

    public bool Show(string _json, string buyList)
    {
        json = _json;
        try {
            BuyList bus = JsonMapper.ToObject<BuyList>(buyList);
            balance.text = "您的余额:￥" + bus.balance.ToString();
            totlePrice.text = "应付金额:￥" + bus.totlPrice.ToString();
            // A balance equal to the total counts as enough; for example, 50 against 50 shows the
            // buy button.
            if (bus.balance >= bus.totlPrice)
            {
                btn_buy.SetActive(true);
                btn_charge.SetActive(false);
            }
            else
            {
                btn_buy.SetActive(false);
                btn_charge.SetActive(true);
            }
            gameObject.SetActive(true);
            // Destroy takes effect at the end of the frame, so the children stay in place while
            // this loop indexes them and every old row is removed.
            for (int i = 0; i < _View.content.childCount; i++)
            {
                Destroy(_View.content.GetChild(i).gameObject);
            }
            var _item = Resources.Load("Prefabs/buyListUIItem") as GameObject;
            for (int i = 0; i < bus.buyList.Count; i++)
            {
                ItemConfig itemConfig = Controller.Ins.ItemConfigCtl.GetConfigByID(bus.buyList[i].itemId.ToString());
                // Items with no local config are skipped, and no row is made for them.
                if (itemConfig != null)
                {
                    GameObject _gameobj = Instantiate(_item);
                    _gameobj.name = itemConfig.ID;
                    _gameobj.transform.SetParent(_View.content.transform, false);
                    MBBuyListUiItem ui = _gameobj.AddComponent<MBBuyListUiItem>();
                    ui.SetItem(itemConfig, "￥" + bus.buyList[i].uPrice.ToString() + "X" + bus.buyList[i].number.ToString(), "￥" + bus.buyList[i].price.ToString());
                }
            }

        } catch (Exception e) {
            TraceLog.Instance.Log("保存场景返回结构错误:" + e, LogLevel.Error, true);
            return false;
        }
      
        return true;
    }

    public void On_Buy()
    {
        gameObject.SetActive(false);
        PopUpUtil.Instance.ShowLoading();
        EditorMG.Self.UploadSave(json, true);
    }

    public void On_Charge()
    {
        gameObject.SetActive(false);

        NativeBridge.PayMusicBoxBill("");
    }

    public void On_Cancel()
    {
        gameObject.SetActive(false);
    }
}
