using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cover drawn over a screen while it leaves.
/// </summary>
public class SelectAlbumCoverAllController : MonoBehaviour
{
    public Image image;
    public Animator anim;

    public void SetBackground(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void AnimOut()
    {
        gameObject.SetActive(true);
        anim.SetTrigger("out");
    }
}
