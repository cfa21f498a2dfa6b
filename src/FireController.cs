/*
 * Shows or hides its own game object through SetActive.
 */
using UnityEngine;

public class FireController : MonoBehaviour
{
    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
