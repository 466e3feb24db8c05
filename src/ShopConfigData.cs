/*
 * One shop row: ID, the item and count sold, costs as item-count pairs, and icon.
 */
using System;
using System.Collections.Generic;

public class ShopConfigData
{
    public string ID;
    public Tuple<string, int> ItemNumTuple;
    public List<Tuple<string, int>> CostNumTuple;
    public string Icon;
}
