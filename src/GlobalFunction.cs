/*
 * Static hooks for ads, analytics, sharing, player avatars, leaderboards and purchase restore.
 * Here every body is either empty or answers at once. ShowVideoReward calls onStart and then
 * onFinish(true) synchronously, and RequestPlayerAvatar hands back a null sprite.
 */
using System;
using UnityEngine;

public static class GlobalFunction
{
    public static void ShowInterstitial()
    {
    }

    public static void ShowVideoReward(Action onStart, Action<bool> onFinish)
    {
        onStart();
        onFinish(true);
    }

    public static void LevelFail(GameOverController.GameFailValue value)
    {
    }

    public static void LevelCompleted(GameCompleteController.GameCompleteValue value)
    {
    }

    public static void RequestPlayerAvatar(Action<Sprite> onFinish)
    {
        onFinish(null);
    }

    public static void GoogleServicesRank()
    {
    }

    public static void Share()
    {
    }

    public static void RestorePurchase()
    {
    }
}
