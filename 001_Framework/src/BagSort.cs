/*
 * Wraps the list of BagItem entries kept for one item sort.
 */
using System.Collections.Generic;

public class BagSort
{
    public List<BagItem> List = new List<BagItem>();

}
