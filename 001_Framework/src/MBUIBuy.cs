/*
 * A purchase dialog for one part with a quantity from 1 to 99. Show parses the unit price as a
 * whole number, resets the quantity to 1 and shows the dialog. The add and reduce buttons
 * recompute the total. On_Buy passes the id and quantity to EditorMG.BuyPart and hides the dialog.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;


public class MBUIBuy : MonoBehaviour
{
    public Text text_num;
    public Text text_org_price;
    public Text text_price;
    public Text text_name;
    private int _num = 1;
    private string _id = "";
    private int _price;
    private int o_price;
    private static MBUIBuy self;
    public static MBUIBuy Self
    {
        get
        {
            return self;
        }
    }
    void Awake()
    {
        self = this;
        gameObject.SetActive(false);
    }

    public void Show(string price, string name,string id)
    {
        TraceLog.Instance.Log("购买 "+name+"价格 "+price,LogLevel.Log,true);
        _id = id;
        _num = 1;
        // A price that is not a whole number, such as "9.9", parses as 0, so every total becomes
        // 0.
        int.TryParse(price, out o_price);
        text_org_price.text = o_price.ToString()+"元";
        text_name.text = name;
        SetPrice();
        gameObject.SetActive(true);
    }

    public void On_Reduce()
    {
        if(_num == 1)
        {
            return;
        }
        _num--;
        SetPrice();
    }
    public void On_Add()
    {
        if(_num >= 99)
        {
            return;
        }
         _num++;
        SetPrice();
    }

    private void SetPrice()
    {
        // For example, a unit price of 12 and a quantity of 3 give 36.
        _price = _num * o_price;
        text_num.text = _num.ToString();
        text_price.text = _price.ToString()+"元";
    }
    public void On_Buy()
    {
        EditorMG.Self.BuyPart(_id,_num);
        gameObject.SetActive(false);
    }

    public void On_No()
    {
        gameObject.SetActive(false);
    }

    public void On_tiaokuan()
    {

    }

}
