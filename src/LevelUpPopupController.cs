using DanceTree;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopupController : MonoBehaviour
{
    private static IntPreference ShownLevel = new IntPreference("ShownLevel", 1);

    public Text LevelText;

    /// <summary>
    /// When the EXP has reached a level above the last one shown, records it and shows the popup
    /// under parent; else returns null.
    /// </summary>
    public static LevelUpPopupController ShowPopup(Transform parent)
    {
        int level = UserLevelList.Level(UserLevelList.EXP.value);
        if (level <= ShownLevel.value)
        {
            return null;
        }
        ShownLevel.value = level;
        var popup = Popup.ShowPrefab<LevelUpPopupController>("Level Up Popup", parent);
        popup.LevelText.text = level.ToString();
        return popup;
    }
}
