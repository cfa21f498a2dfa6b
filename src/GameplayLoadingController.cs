/*
 * Loading overlay with a percentage label, an Animator and a Spine character; it shows itself on
 * Start. Show activates the overlay at once but waits 0.1 s of real time before turning on the
 * skeleton and starting its in-then-idle sequence. Hide and HideBackground both play "out" and
 * clear the Animator's "show" flag. They differ only in the "hide" integer they set: 1 or 2.
 * CreateLoading instantiates the prefab loaded from Resources under a given parent.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplayLoadingController : MonoBehaviour
{
    public Text text;
    public Animator anim;
    public SkeletonGraphic SpineAnimation;
    public Image background;

    private void Start()
    {
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        anim.SetBool("show", true);
        // The skeleton stays hidden until the delayed callback below turns it on.
        SpineAnimation.gameObject.SetActive(false);
        StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
        {
            SpineAnimation.gameObject.SetActive(true);
            // Tracks are cleared and track 0 is emptied, so each Show starts "in" fresh and does
            // not continue from whatever clip an earlier Hide left behind.
            SpineAnimation.AnimationState.ClearTracks();
            SpineAnimation.AnimationState.SetEmptyAnimations(0);
            SpineAnimation.AnimationState.SetAnimation(0, "in", false);
            SpineAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
            
        }, 0.1f));
    }

    public void SetPercentage(int percentage)
    {
        // No clamping is done; 42 shows as "42%".
        text.text = percentage + "%";
    }

    public void Hide()
    {
        anim.SetInteger("hide", 1);
        SpineAnimation.AnimationState.SetAnimation(0, "out", false);
        anim.SetBool("show", false);
    }

    public void HideBackground()
    {
        anim.SetInteger("hide", 2);
        SpineAnimation.AnimationState.SetAnimation(0, "out", false);
        anim.SetBool("show", false);
    }

    public void SetBackground(Sprite backgroundSprite)
    {
        background.sprite = null;
        background.sprite = backgroundSprite;
    }

    public static GameplayLoadingController CreateLoading(Transform parent)
    {
        // Passing false keeps the prefab's local layout under the new parent instead of its world
        // position.
        return Instantiate(Resources.Load<GameplayLoadingController>("Gameplay Loading"), parent, false);
    }
}
