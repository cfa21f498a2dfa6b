/*
 * Loads the not-enough-key popup prefab from Resources and shows it with no parent.
 */
using UnityEngine;

public class NotEnoughKeyPopupController : MonoBehaviour
{
    public static NotEnoughKeyPopupController ShowPopup()
    {
        return Popup.ShowPrefab<NotEnoughKeyPopupController>("Not Enough Key Popup", null);
    }
}
