/*
 * Loads the not-enough-coin popup prefab from Resources and shows it with no parent.
 */
using UnityEngine;

public class NotEnoughCoinPopupController : MonoBehaviour
{
    public static NotEnoughCoinPopupController ShowPopup()
    {
        return Popup.ShowPrefab<NotEnoughCoinPopupController>("Not Enough Coin Popup", null);
    }
}
