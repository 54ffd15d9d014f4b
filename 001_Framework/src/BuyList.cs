using System.Collections.Generic;

/// <summary>
/// The save answer that lists the parts to buy ("171"): the balance, the total and each part.
/// </summary>
public class BuyList
{
    public double balance;
    public double totlPrice;
    public List<BuyListItem> buyList = new List<BuyListItem>();
}

public class BuyListItem
{
    public int itemId;
    public double uPrice;
    public int number;
    public double price;
}
