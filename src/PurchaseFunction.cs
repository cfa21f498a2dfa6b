/*
 * Purchase entry points that log the price and report success at once through onFinish(true). The
 * shown bodies make no store call.
 */
using System;
using DanceTree;
using UnityEngine;
using UnityEngine.Purchasing;

public static class PurchaseFunction
{
    public static void PurchaseDiamond(ShopCoinItemList.Item item, Action<bool> onFinish)
    {
        Debug.Log("Purchase Diamond " + item.Price);
        onFinish(true);
    }

    public static void PurchaseAlbum(DanceTree.Album Album, Action<bool> onFinish)
    {
        Debug.Log("Purchase Album " + Album.PurchasePrice);
        onFinish(true);
    }
}
