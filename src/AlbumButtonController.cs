/*
 * Shows one album's name and icon, looked up in SongList.danceTree by AlbumID, and passes show and
 * hide on to its ActiveButton animation; Init refreshes the view before initialising the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumButtonController : MonoBehaviour
{
    [System.NonSerialized]
    public int AlbumID;
    public AlbumButtonAnimationController ActiveButton;
    public Text AlbumName;
    public Image Icon;

    public void Init()
    {
        UpdateView();
        ActiveButton.Init();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        ActiveButton.AnimIn();
    }

    public void AnimOut()
    {
        ActiveButton.AnimOut();
    }

    public void UpdateView()
    {
        var album = SongList.danceTree.Albums[AlbumID];
        AlbumName.text = album.AlbumName;
        Icon.sprite = album.GetIcon();
    }
}
