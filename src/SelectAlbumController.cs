/*
 * Loads the album screen's background sprite from Resources by its name.
 */
using UnityEngine;

public class SelectAlbumController : MonoBehaviour
{
    public static Sprite GetBackgroundImage()
    {
        return Resources.Load<Sprite>("Select Album Background");
    }
}
