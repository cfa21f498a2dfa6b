/*
 * Flashes an image in a given color: its alpha tweens from the given value down to zero over the
 * duration along BlinkCurve, and the image is hidden when the tween finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpeedChangeBlinkController : MonoBehaviour
{
    public AnimationCurve BlinkCurve;
    public Image image;
    private TweenAction BlinkAction;

    void Start()
    {
    }

    public void Blink(Color _color, float alpha, float duration)
    {
        // The previous tween is destroyed first, so a new blink replaces one that is still running
        // instead of both writing the color.
        Destroy(BlinkAction);
        image.gameObject.SetActive(true);
        BlinkAction = TweenAction.addTweenAction(gameObject,
            (value) =>
            {
                _color.a = value;
                image.color = _color;
            },
            new Vector2(alpha, 0),
            duration, BlinkCurve);
        BlinkAction.onFinish += () =>
        {
            image.gameObject.SetActive(false);
        };
        BlinkAction.action(0);
    }
}
