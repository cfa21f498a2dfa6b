using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin count on screen.
/// </summary>
public class CoinViewController : MonoBehaviour
{
    private static List<CoinViewController> Views = new List<CoinViewController>();

    public Text text;

    void OnEnable()
    {
        Views.Add(this);
        text.text = CoinPref.getCoin().ToString();
    }

    void OnDisable()
    {
        Views.Remove(this);
    }

    /// <summary>After delay, every coin view counts its text to the current coins over duration.</summary>
    public static void UpdateUIAll(float delay, float duration)
    {
        foreach (var view in Views)
        {
            view.StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
            {
                TweenAction.addTweenAction(view.gameObject, value => view.text.text = Mathf.RoundToInt(value).ToString(), new Vector2(long.Parse(view.text.text), CoinPref.getCoin()), duration).ignoreTimeScale(true);
            }, delay));
        }
    }
}
