/*
 * Holds the player's items, split by config sort into one BagSort list per sort and indexed by
 * item ID in Dict. SetItem looks up the ItemConfig through Controller, wraps it in a BagItem and
 * files it under the list that matches its Sort.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

public class Bag
{
    public BagSort Doll = new BagSort();
    public BagSort BigItem = new BagSort();
    public BagSort SmallItem = new BagSort();
    public BagSort CreativeItem = new BagSort();
    public BagSort Platform = new BagSort();
    public BagSort Env = new BagSort();

    /// <summary>  
    /// 字典：Doll，BigItem，SmallItem，CreativeItem，Platform，Env
    /// </summary>  
    public Dictionary<string, BagItem> Dict = new Dictionary<string, BagItem>();

    /// <summary>  
    /// 生成道具
    /// </summary> 
    /// <param name="count">数量</param> 
    /// <param name="itemID">道具ID</param> 
    public void SetItem(int count, string itemID)
    {
        // An ID with no config is ignored and nothing is stored.
        ItemConfig _Config = Controller.Ins.ItemConfigCtl.GetConfigByID(itemID);
        if (null != _Config)
        {
            BagItem item = new BagItem(count, _Config.ID, _Config);
            bool _IsValid = true;

            switch (_Config.Sort)
            {
                case "Doll":
                    Doll.List.Add(item);
                    break;
                case "BigItem":
                    BigItem.List.Add(item);
                    break;
                case "SmallItem":
                    SmallItem.List.Add(item);
                    break;
                case "CreativeItem":
                    CreativeItem.List.Add(item);
                    break;
                case "Platform":
                    Platform.List.Add(item);
                    break;
                case "Env":
                    Env.List.Add(item);
                    break;
                // A sort outside the six lists is dropped: the item goes neither to a list nor to
                // Dict.
                default:
                    _IsValid = false;
                    break;
            }
            if (_IsValid)
            {
                // Dictionary.Add throws on an ID that is already present, so each item ID can be
                // set only once per bag.
                Dict.Add(_Config.ID, item);
            }
        }
    }

}
