/*
 * A description panel: Show activates it and sets the animator's "show" flag. Hide clears only the
 * flag, leaving the panel active until fullyHide or Init.
 */
using UnityEngine;

public class TutorialTrackDescriptionViewController : MonoBehaviour
{
    public Animator anim;
    // Start is called before the first frame update
    void Start()
    {

    }
    public void Init()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        gameObject.SetActive(true);
        anim.SetBool("show", true);
    }
    public void Hide()
    {
        anim.SetBool("show", false);
    }
    public void fullyHide()
    {
        gameObject.SetActive(false);
    }
}
