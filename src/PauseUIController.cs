/*
 * Pause popup whose active state drives the pause itself: enabling the component pauses gameplay
 * and disabling it resumes. Show does nothing once the game is done; otherwise it opens the popup
 * and restarts the Spine in-then-idle sequence. Hide, ResetSong and SelectSong all play "out".
 * ResetSong and SelectSong then wait 0.35 s of real time before replaying or returning to song
 * selection.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PauseUIController : MonoBehaviour
{
    public Image BackgroundImage;
    public Text CountText;

    public Animator anim;
    public Popup popup;
    public SkeletonGraphic SpineAnimation;


    private void Start()
    {
    }

    private void OnEnable()
    {
        GameplayController.i.Pause();
    }

    private void OnDisable()
    {
        GameplayController.i.Resume();
    }

    public void Show()
    {
        if (GameplayController.i._DoneGame)
        {
            return;
        }

        popup.show();
        // Clears and empties track 0 first, so "in" always starts from a fresh track.
        SpineAnimation.AnimationState.ClearTracks();
        SpineAnimation.AnimationState.SetEmptyAnimations(0);
        SpineAnimation.AnimationState.SetAnimation(0, "in", false);
        SpineAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    public void Hide()
    {
        // The two branches differ only in the Animator's "count" flag, which is true once the
        // start countdown has completed.
        if (TrackPlayController.i.FireAndIce.StartCountController.StartCountComplete)
        {
            anim.SetBool("count", true);
            popup.hide();
            SpineAnimation.AnimationState.SetAnimation(0, "out", false);
        }
        else
        {
            anim.SetBool("count", false);
            popup.hide();
            SpineAnimation.AnimationState.SetAnimation(0, "out", false);
        }
    }

    public void SetCountText(string text)
    {
        CountText.text = text;
    }

    public void ResetSong()
    {
        if (GameplayController.i.IsReplayable())
        {
            // A restart costs one key, and the "out" clip gets 0.35 s of real time before the
            // replay.
            PlayLifePref.AddFullKey(-1);
            SpineAnimation.AnimationState.SetAnimation(0, "out", false);
            StartCoroutine(FuncGO.delayCoroutineRealtime(() => { GameplayController.i.Replay(); }, 0.35f));    
        }
        else
        {
            // Without a key the pause popup stays open and only the key popup is shown.
            NotEnoughKeyPopupController.ShowPopup();
        }
    }

    public void Continue()
    {
        Hide();
    }

    public void SelectSong()
    {
        SpineAnimation.AnimationState.SetAnimation(0, "out", false);
        StartCoroutine(FuncGO.delayCoroutineRealtime(() => { GameplayController.i.SelectSongMenu(); }, 0.35f));
    }
}
