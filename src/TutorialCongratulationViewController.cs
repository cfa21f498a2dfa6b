using UnityEngine;

public class TutorialCongratulationViewController : MonoBehaviour
{
    public Popup popup;
    // Start is called before the first frame update
    void Start()
    {

    }
    public void Show()
    {
        popup.show();
    }
    /// <summary>
    /// Sends the player to song select through the same exit path as the back button.
    /// </summary>
    public void GetPlayButton()
    {
        TutorialSceneController.LastScreen = "Select Song";
        TutorialSceneController.i.BackButton();
    }
}
