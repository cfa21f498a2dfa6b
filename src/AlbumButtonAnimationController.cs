/*
 * Plays Spine animations on every SkeletonGraphic assigned to one album button. Init turns all of
 * them off. AnimIn, AnimHover and AnimClick turn back on each one whose GameObject is active in
 * the hierarchy, then set track 0. AnimOut only replaces track 0 and leaves the enabled flag as it
 * is. All four animation calls skip skeletons on inactive objects.
 */
using DanceTree;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AlbumButtonAnimationController : MonoBehaviour
{
    public Animator anim;
    public SkeletonGraphic[] SpineAnimations;
    string inKey = "in";
    string idleKey = "idle";
    string outKey = "out";
    string hoverKey = "click";
    string clickKey = "out_button_click";

    void Start()
    {
    }

    public void Init()
    {
        foreach (var spineAnimation in SpineAnimations)
        {
            spineAnimation.enabled = false;
        }
    }

    public void AnimIn()
    {
        foreach (var spineAnimation in SpineAnimations)
        {
            if (spineAnimation.gameObject.activeInHierarchy)
            {
                spineAnimation.enabled = true;
                // "in" plays once, and "idle" is queued behind it with no delay and loops, so the
                // button settles into idle after entering.
                spineAnimation.AnimationState.SetAnimation(0, inKey, false);
                spineAnimation.AnimationState.AddAnimation(0, idleKey, true, 0);
            }
        }
    }


    public void AnimOut()
    {
        foreach (var spineAnimation in SpineAnimations)
        {
            if (spineAnimation.gameObject.activeInHierarchy)
            {
                spineAnimation.AnimationState.SetAnimation(0, outKey, false);
            }
        }
    }

    public void AnimHover()
    {
        foreach (var spineAnimation in SpineAnimations)
        {
            if (spineAnimation.gameObject.activeInHierarchy)
            {
                spineAnimation.enabled = true;
                // Sets the hover clip only when this skeleton's data has an animation with that
                // exact name; a skeleton without it keeps its current track 0.
                if ((spineAnimation.skeletonDataAsset.GetSkeletonData(false).animations.Exists(data => data.name.Equals(hoverKey))))
                {
                    spineAnimation.AnimationState.SetAnimation(0, hoverKey, false);
                }
            }
        }
    }

    public void AnimClick()
    {
        foreach (var spineAnimation in SpineAnimations)
        {
            if (spineAnimation.gameObject.activeInHierarchy)
            {
                spineAnimation.enabled = true;
                spineAnimation.AnimationState.SetAnimation(0, clickKey, false);
            }
        }
    }
}
