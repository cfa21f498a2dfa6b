/*
 * Shows a HOLD or TAP prompt by activating the object and setting the animator's "show" flag. Hide
 * only clears that flag, so the object stays active until FullyHide or Init deactivates it.
 */
using UnityEngine;

public class TutorialHoldGuideViewController : MonoBehaviour
{
    public Animator anim;
    public UnityEngine.UI.Text text;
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
        text.text = "HOLD";
        gameObject.SetActive(true);
        anim.SetBool("show", true);
    }
    public void ShowTap()
    {
        text.text = "TAP";
        gameObject.SetActive(true);
        anim.SetBool("show", true);
    }
    public void Hide()
    {
        anim.SetBool("show", false);
    }
    public void FullyHide()
    {
        gameObject.SetActive(false);
    }
}
