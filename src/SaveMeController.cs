/*
 * Continue-offer popup. Show stores the continue and fail callbacks, opens the popup and reveals
 * the countdown line and trails after 0.2 s of real time. Start runs the countdown tween, whose
 * finish calls No. SaveMe hands a UnityEvent to the bridge's continue flow; its listener only
 * queues the continue work, and Update runs that work on a later frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Continue offer: a 3-second unscaled countdown; if it finishes, No is called. Continue or No
/// ends the countdown.
/// </summary>
public class SaveMeController : MonoBehaviour
{
    public LineRenderer CountLine;
    public Transform[] Trails;
    public Image background;

    /// <summary>
    /// Starts as a no-op, so firing it before Show does nothing.
    /// </summary>
    public Action OnSaveMe = () => { };

    public Action OnFail = () => { };

    /// <summary>
    /// Work from the continue listener waits here until Update drains it, in the order it was
    /// queued.
    /// </summary>
    public Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    public Popup popup;

    private void Awake()
    {
        // Trails and line start hidden; Show reveals them after its delay.
        foreach (Transform trail in Trails)
        {
            trail.gameObject.SetActive(false);
        }

        CountLine.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    private void Start()
    {
        transform.SetAsLastSibling();

        background.sprite = GameplayController.i.BackgroundImage.sprite;

        float _time = 3;
        // ignoreTimeScale keeps the countdown running while game time is paused.
        TweenAction.addTweenAction(gameObject, (value) =>
        {
            // value goes from 1 to 0 over the 3 s, so the texture offset x moves from 0.5 to -0.5;
            // halfway through, value 0.5 gives offset 0.
            CountLine.material.mainTextureOffset =
                new Vector2(Mathf.Lerp(-0.5f, 0.5f, value), CountLine.material.mainTextureOffset.y);
        }, new Vector2(1, 0), _time).ignoreTimeScale(true).onFinish += () => { No(); };
    }

    // Update is called once per frame
    private void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            // Count is checked again on every pass, so actions queued while draining also run this
            // frame.
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    public void SaveMe()
    {
        // The countdown ends here, so a continue flow that outlasts it is not answered with No.
        Destroy(GetComponent<TweenAction>());
        UnityEngine.Events.UnityEvent onShowFinish = new UnityEngine.Events.UnityEvent();
        onShowFinish.AddListener(() =>
        {
            // Hiding the line and trails, calling OnSaveMe and hiding the popup all happen later,
            // inside Update.
            ExecuteOnMainThread.Enqueue(() =>
            {
                CountLine.gameObject.SetActive(false);
                foreach (Transform trail in Trails)
                {
                    trail.gameObject.SetActive(false);
                }

                OnSaveMe();
                popup.hide();
            });
        });
        Bridge.instance.ContinuePressed(onShowFinish);
    }

    public void No()
    {
        Destroy(GetComponent<TweenAction>());
        CountLine.gameObject.SetActive(false);
        foreach (Transform trail in Trails)
        {
            trail.gameObject.SetActive(false);
        }

        OnFail();
        popup.hide();
    }

    public void Show(Action SaveMe, Action No)
    {
        // Each Show replaces the callbacks from any earlier call.
        OnSaveMe = SaveMe;
        OnFail = No;

        gameObject.SetActive(true);
        
        popup.show();

        foreach (Transform trail in Trails)
        {
            trail.gameObject.SetActive(false);
        }

        CountLine.gameObject.SetActive(false);
        // The line and trails appear 0.2 s of real time after the popup starts opening.
        StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
        {
            foreach (Transform trail in Trails)
            {
                trail.gameObject.SetActive(true);
            }

            CountLine.gameObject.SetActive(true);
        }, 0.2f));
    }

    public void SetBackground(Sprite backgroundSprite)
    {
        background.sprite = null;
        background.sprite = backgroundSprite;
    }
}
