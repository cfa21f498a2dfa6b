/*
 * Keeps the album ID in a static field, which lasts across scene loads.
 */
using UnityEngine;

public class SelectSongController : MonoBehaviour
{
    public static int AlbumID;
}
