/*
 * Prices a bar at 3 points per earlier purchase, so the first costs 0 and the tenth costs 27.
 * BuyBar1 spends through BarBackManager and counts a purchase only when the spend succeeds.
 */
using UnityEngine;

public class BuyCostManager
{
    public static int buyCount = 0;
    
    //課金増加数
    private static int increaceCost = 3;

    private static int BuyCost = 0;

    public static int GetBuyBar1Cost()
    {
        return buyCount * increaceCost;
    }

    public static bool BuyBar1()
    {
        int needCost = GetBuyBar1Cost();
        bool isBuy = BarBackManager.isUsePoint(needCost);
        
        if(isBuy){
          buyCount++;
        }
        return isBuy;
    }

}
