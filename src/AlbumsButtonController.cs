/*
 * Creates one album button per album from a hidden prefab and passes show, exit and refresh calls
 * on to each of them. Init must run before Show, AnimOut or UpdateView, because those index the
 * Buttons array that Init fills. Both the array length and every loop bound come from the album
 * count. AnimOut with a center index staggers exit animations outward on each side of that button.
 */
using DanceTree;
using UnityEngine;

public class AlbumsButtonController : MonoBehaviour
{
    public AlbumButtonController Prefab;
    private AlbumButtonController[] Buttons;
    public Transform CenterPosition;
    public AnimationCurve MoveToCenterCurve;

    bool initialized = false;
    
    void Awake()
    {
    }

    public void Init()
    {
        // Later calls return here, so the buttons are only ever built once.
        if(initialized){return;}
        initialized = true;
        // The prefab is turned off before cloning, and clones copy that inactive state until their
        // own Init or Show changes it.
        Prefab.gameObject.SetActive(false);
        Buttons = new AlbumButtonController[SongList.danceTree.Albums.Length];
        for (int i = 0; i < SongList.danceTree.Albums.Length; i++)
        {
            var _albumButton = Instantiate(Prefab, transform, false);
            // A button's AlbumID is its index in the album list.
            _albumButton.AlbumID = i;
            _albumButton.Init();
            Buttons[i] = _albumButton;
        }
    }

    public void Show()
    {
        for (int i = 0; i < SongList.danceTree.Albums.Length; i++)
        {
            Buttons[i].Show();
        }
    }

    public void AnimOut()
    {
        for (int i = 0; i < SongList.danceTree.Albums.Length; i++)
        {
            Buttons[i].AnimOut();
        }
    }

    public void UpdateView()
    {
        for (int i = 0; i < SongList.danceTree.Albums.Length; i++)
        {
            Buttons[i].UpdateView();
        }
    }

    public void AnimOut(int CenterIndex)
    {
        // Walks left from the center toward index 0. j counts steps away from the center, and each
        // step adds 0.13 s of real-time delay. Example: with center 3, button 2 leaves at 0 s,
        // button 1 at 0.13 s and button 0 at 0.26 s.
        for (int i = CenterIndex - 1, j = 0; i >= 0; i--, j++)
        {
            // Copied per iteration so each delayed closure keeps its own index and not the loop
            // variable's final value.
            int _i = i;
            StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
            {
                Buttons[_i].ActiveButton.AnimOut();
            },j *0.13f));
        }

        // Mirrors the left side going right. The center button itself is never animated by this
        // method.
        for (int i = CenterIndex + 1, j = 0; i < SongList.danceTree.Albums.Length; i++, j++)
        {
            int _i = i;
            StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
                {
                    Buttons[_i].ActiveButton.AnimOut();
                },j *0.13f));
        }
    }
}
