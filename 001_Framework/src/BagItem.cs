/*
 * Plain record of one bag entry: its count, item ID, leader flag and config. StreamID is not set
 * by the constructor and stays empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagItem
{
    public int Num;//数量
    public string StreamID = "";//流ID
    public string ItemID = "";//道具ID
    public bool Leader = false;//主角
    public ItemConfig ItemConfig;//道具配置

    public BagItem(int num, string itemID, ItemConfig itemConfig, bool leader = false)
    {
        Num = num;
        ItemID = itemID;
        Leader = leader;
        ItemConfig = itemConfig;
    }
}
