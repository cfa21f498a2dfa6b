/*
 * After a trial play, offers to unlock the song with coins. It then opens either the complete
 * screen or the game-over screen, depending on the flag passed to Show. Show only displays the
 * offer when GameplayCount is a multiple of 3; otherwise it opens the game-over UI directly. Start
 * fades the canvas in over 0.5 s.
 */
using DanceTree;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TrialBuyController : MonoBehaviour
{
    public CanvasGroup UICanvasGroup;

    private bool Complete = false;

    void Start()
    {
        transform.SetAsLastSibling();

        UICanvasGroup.alpha = 0;

        TweenAction.addTweenAction(gameObject, (value) => { UICanvasGroup.alpha = value; }, new Vector2(0, 1),
            0.5f);
    }

    public void Show(bool complete)
    {
        Complete = complete;
        // Counts of 3 and 6 show the offer; 4 and 5 skip it.
        if (GameplayController.GameplayCount % 3 == 0)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            GameplayController.i.GameOverUI.gameObject.SetActive(true);
        }
    }

    public void UnlockCoin()
    {
        // Coins are taken only when the balance covers the price. The song is then unlocked before
        // the result screen opens.
        if (CoinPref.getCoin() >= GameplayController.playingInfo.Song.CoinPrice)
        {
            CoinPref.addCoin(-GameplayController.playingInfo.Song.CoinPrice);
            SetSongAvailable();
            FinishBuy();
            CoinViewController.UpdateUIAll(0, 0.6f);
        }
        else
        {
            NotEnoughCoinPopupController.ShowPopup();
        }
    }

    private void SetSongAvailable()
    {
        GameplayController.playingInfo.Song.status = Song.SongStatus.Available;
        // Marks the song available and clears the trial flag on the current playing info.
        GameplayController.playingInfo.Trial = false;
    }

    public void No()
    {
        FinishBuy();
    }

    public void FinishBuy()
    {
        if (Complete)
        {
            GameplayController.i.GameCompleteUI.gameObject.SetActive(true);
        }
        else
        {
            GameplayController.i.GameOverUI.gameObject.SetActive(true);
        }
    }
}
