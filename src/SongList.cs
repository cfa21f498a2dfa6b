using DanceTree;
using UnityEngine;

public static class SongList
{
    /// <summary>The albums and songs, from Resources/SongList.json.</summary>
    public static SongTree danceTree = JsonUtility.FromJson<SongTree>(Resources.Load<TextAsset>("SongList").text);
}
