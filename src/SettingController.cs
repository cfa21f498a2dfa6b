/*
 * Loads the settings screen's background sprite from Resources by its name.
 */
using UnityEngine;

public class SettingController : MonoBehaviour
{
    public static Sprite GetBackgroundImage()
    {
        return Resources.Load<Sprite>("Setting Background");
    }
}
