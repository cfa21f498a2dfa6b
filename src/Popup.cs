using UnityEngine;

/// <summary>
/// Shows and hides a screen: show activates it and starts the show animation; hide starts the hide
/// animation and deactivates it once that has played, in real time.
/// </summary>
public class Popup : MonoBehaviour
{
    public Animator anim;
    // Longer than the 0.7 s replay and next delays that run on the same object.
    public float HideDuration = 1f;

    public void show()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        if (anim)
        {
            anim.SetBool("show", true);
        }
    }

    public void hide()
    {
        if (anim)
        {
            anim.SetBool("show", false);
        }
        StartCoroutine(FuncGO.delayCoroutineRealtime(() => gameObject.SetActive(false), HideDuration));
    }

    /// <summary>Instantiates the named popup prefab under parent and shows it.</summary>
    public static T ShowPrefab<T>(string prefab, Transform parent) where T : Component
    {
        var popup = Instantiate(Resources.Load<T>(prefab), parent, false);
        popup.GetComponent<Popup>().show();
        return popup;
    }
}
