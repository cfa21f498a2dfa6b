/*
 * Defines the song catalogue, albums of songs inside a song tree, and the per-song progress kept
 * in PlayerPrefs. Each progress property on Song builds a fresh IntPreference keyed by the song
 * name plus a suffix. Nothing is cached on the object, and a set is saved at once. Status and
 * ranks are stored as their enum's int value.
 */
using System;
using UnityEngine;

namespace DanceTree
{
    /// <summary>An int kept in PlayerPrefs under its key; a change is saved.</summary>
    public class IntPreference
    {
        private string Key;
        private int DefaultValue;

        public IntPreference(string key, int defaultValue = 0)
        {
            Key = key;
            DefaultValue = defaultValue;
        }

        public int value
        {
            // Reads PlayerPrefs on every get; the default applies until a value is stored under
            // the key.
            get { return PlayerPrefs.GetInt(Key, DefaultValue); }
            set
            {
                PlayerPrefs.SetInt(Key, value);
                // Writing to disk on every set keeps the value even if the app exits without
                // saving.
                PlayerPrefs.Save();
            }
        }
    }

    [Serializable]
    public class Song
    {
        public enum SongStatus
        {
            Locked,
            Available
        }

        /// <summary>
        /// Ranks rise with their int value; N is 0, which is what an unset rank preference reads.
        /// </summary>
        public enum SongRank
        {
            N,
            D,
            C,
            B,
            A,
            S
        }

        public string SongName;
        public int EasyRate;
        public int HardRate;
        public int CoinPrice;

        /// <summary>A song with a coin price starts Locked; a change is saved.</summary>
        public SongStatus status
        {
            get { return (SongStatus)StatusPreference.value; }
            set { StatusPreference.value = (int)value; }
        }

        public SongRank EasyRank
        {
            get { return (SongRank)EasyRankPreference.value; }
            set { EasyRankPreference.value = (int)value; }
        }

        public SongRank HardRank
        {
            get { return (SongRank)HardRankPreference.value; }
            set { HardRankPreference.value = (int)value; }
        }

        /// <summary>
        /// A song with CoinPrice above 0 defaults to Locked (0), otherwise to Available (1); a
        /// price of 0 reads Available until something is stored. Songs with the same name share all
        /// these keys.
        /// </summary>
        private IntPreference StatusPreference { get { return new IntPreference(SongName + "Status", (int)(CoinPrice > 0 ? SongStatus.Locked : SongStatus.Available)); } }
        private IntPreference EasyRankPreference { get { return new IntPreference(SongName + "EasyRank"); } }
        private IntPreference HardRankPreference { get { return new IntPreference(SongName + "HardRank"); } }
        public IntPreference EasyScorePreference { get { return new IntPreference(SongName + "EasyScore"); } }
        public IntPreference EasyPerfectPreference { get { return new IntPreference(SongName + "EasyPerfect"); } }
        public IntPreference EasyComboPreference { get { return new IntPreference(SongName + "EasyCombo"); } }
        public IntPreference EasyGreatPreference { get { return new IntPreference(SongName + "EasyGreat"); } }
        public IntPreference EasyBadPreference { get { return new IntPreference(SongName + "EasyBad"); } }
        public IntPreference HardScorePreference { get { return new IntPreference(SongName + "HardScore"); } }
        public IntPreference HardPerfectPreference { get { return new IntPreference(SongName + "HardPerfect"); } }
        public IntPreference HardComboPreference { get { return new IntPreference(SongName + "HardCombo"); } }
        public IntPreference HardGreatPreference { get { return new IntPreference(SongName + "HardGreat"); } }
        public IntPreference HardBadPreference { get { return new IntPreference(SongName + "HardBad"); } }
    }

    [Serializable]
    public class Album
    {
        public string AlbumName;
        public float PurchasePrice;
        public Song[] Songs;

        public Sprite GetIcon()
        {
            // The icon is loaded from Resources by album name on every call; a missing sprite
            // gives null.
            return Resources.Load<Sprite>("Album Icon " + AlbumName);
        }

        public Sprite GetLockIcon()
        {
            return Resources.Load<Sprite>("Album Lock Icon " + AlbumName);
        }
    }

    [Serializable]
    public class SongTree
    {
        public Album[] Albums;
    }
}
