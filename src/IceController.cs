/*
 * Shows or hides this object by setting its GameObject active or inactive.
 */
using UnityEngine;

public class IceController : MonoBehaviour
{
    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
