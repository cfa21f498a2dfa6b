/*
 * Computes and shows the run score. FuncScore values each judged note from its hit weight Si and
 * combo term Ci, scaled by the track's note count N. ScoreCountController records each judgment,
 * keeps the perfect, great and bad counts and the best combo, adds up the score, and writes it one
 * digit per Text. Init restores earlier entries from the static InitScoresValue and then sets it
 * to null. StrSpace puts a space between the characters of a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DanceTree;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class FuncScore
{
    public class Value
    {
        public float Si;
        public float Ci;
        public ScoreCountController.ScoreType type;
    }

    public static float PerfectSi = 1;
    public static float GreatSi = 0.7f;
    public static float BadSi = 0.5f;

    /// <summary>
    /// Adds up GetValue over every entry; an empty array gives 0.
    /// </summary>
    public static double Calculate(Value[] values, int N)
    {
        double _r = 0;
        for (int i = 0; i < values.Length; i++)
        {
            _r += GetValue(values[i], N);
        }

        return _r;
    }

    public static double GetValue(Value value, int N)
    {
        // With all N notes perfect, the Si terms add up to 750000. Ci runs 0, 1, …, N−1 and sums
        // to N(N−1)/2, so the combo terms add up to 250000. Example: N = 4 gives 4 × 187500 plus
        // 500000/12 × 6, which is 1000000.
        return 750000d / N * value.Si + 500000d / (N * (N - 1d)) * value.Ci;
    }

    static string ScorePrefix0 = "000000";
    static string ScorePrefix1 = "00000";
    static string ScorePrefix2 = "0000";
    static string ScorePrefix3 = "000";
    static string ScorePrefix4 = "00";
    static string ScorePrefix5 = "0";

    /// <summary>
    /// Zero-pads to six digits: 4321 becomes "004321", zero or a negative score becomes "000000",
    /// and scores of 100000 or more are left unpadded.
    /// </summary>
    public static string ScoreToString(int score)
    {
        if (score <= 0)
        {
            return ScorePrefix0;
        }
        
        if (score < 10)
        {
            return ScorePrefix1 + score;
        }            
        
        if (score < 100)
        {
            return ScorePrefix2 + score;
        }        
        if (score < 1000)
        {
            return ScorePrefix3 + score;
        }        
        
        if (score < 10000)
        {
            return ScorePrefix4 + score;
        }        
        
        if (score < 100000)
        {
            return ScorePrefix5 + score;
        }

        return score.ToString();
    }
}

public class ScoreCountController : MonoBehaviour
{
    public Text[] text;
    public Animator[] Anims;

    /// <summary>
    /// One entry per judged note, in the order the notes were judged.
    /// </summary>
    [NonSerialized] public List<FuncScore.Value> ScoresValue = new List<FuncScore.Value>();

    [NonSerialized] public double Score;
    [NonSerialized] public int Perfect;
    [NonSerialized] public int Great;
    [NonSerialized] public int Bad;

    [NonSerialized] public int BestCombo;

    public enum ScoreType
    {
        Normal,
        Perfect,
        Great
    }

    int ComboCount;

    /// <summary>
    /// Entries to restore, read once by Init and then set to null.
    /// </summary>
    public static List<FuncScore.Value> InitScoresValue;

    void Awake()
    {
        UpdateScoreView();
        Anims = GetComponentsInChildren<Animator>(true);
    }

    public void Init()
    {
        if (InitScoresValue != null)
        {
            int N = TrackPlayController.i.Track.ScoreParameterCount;
            // Points at the last restored entry; AddScore continues from there.
            CurrentIndex = InitScoresValue.Count - 1;
            ScoresValue.AddRange(InitScoresValue);
            // The restored score is recomputed from the entries using the current track's N.
            Score = FuncScore.Calculate(InitScoresValue.ToArray(), N);
            for (int i = 0; i < InitScoresValue.Count; i++)
            {
                if (InitScoresValue[i].type == ScoreType.Perfect)
                {
                    Perfect++;
                }
                else if (InitScoresValue[i].type == ScoreType.Great)
                {
                    Great++;
                }
                else
                {
                    // Any type other than Perfect or Great, meaning Normal, counts as Bad.
                    Bad++;
                }
            }

            InitScoresValue = null;

            UpdateScoreView();
        }
    }

    public void AddScore(ScoreType type)
    {
        int N = TrackPlayController.i.Track.ScoreParameterCount;
        int index = CurrentIndex;
        CurrentIndex++;

        // Defaults to the Bad weight; Perfect is the final else branch.
        float Si = FuncScore.BadSi;
        if (type == ScoreType.Normal)
        {
            Bad++;
            Si = FuncScore.BadSi;
        }
        else if (type == ScoreType.Great)
        {
            Great++;
            Si = FuncScore.GreatSi;
        }
        else
        {
            Si = FuncScore.PerfectSi;
        }

        // Only perfects extend the combo; a great or normal hit sets it back to zero.
        if (type == ScoreType.Perfect)
        {
            Perfect++;
            ComboCount++;
            BestCombo = Mathf.Max(ComboCount, BestCombo);
        }
        else
        {
            ComboCount = 0;
        }

        // Ci is the combo minus one, so the first perfect of a streak gets no combo bonus. With N
        // = 100, a third straight perfect adds 7500 + 500000/9900 × 2 ≈ 7601.01.
        ScoresValue.Add(new FuncScore.Value()
        {
            type = type,
            Si = Si,
            Ci = Mathf.Max(ComboCount - 1, 0)
        });
        Score += FuncScore.GetValue(ScoresValue[ScoresValue.Count - 1], N);

        string tempScore = Mathf.RoundToInt((float) Score).ToString();

        UpdateScoreView();

        // Triggers "up" on the rightmost animators, one per digit of the rounded score; a score of
        // 7601 has four digits, so the last four animators fire.
        for (int i = Anims.Length - tempScore.Length; i < Anims.Length; i++)
        {
            Anims[i].SetTrigger("up");
        }
    }

    void UpdateScoreView()
    {
        // Digits are copied right to left. Text slots beyond the string get "0", except slot 0,
        // which is left blank. With seven slots and "007601", slot 0 is empty and slots 1–6 hold
        // the digits.
        string tempScore = FuncScore.ScoreToString(Mathf.RoundToInt((float) Score));
        int i1 = text.Length - 1;
        int i2 = tempScore.Length - 1;

        while (i1 >= 0)
        {
            if (i2 >= 0)
            {
                text[i1].text = tempScore[i2].ToString();
            }
            else
            {
                text[i1].text = "0";
                if (i1 == 0)
                {
                    text[i1].text = "";
                }
            }

            i1--;
            i2--;
        }
    }
    
    [NonSerialized]
    public int CurrentIndex;
}

public static class StrSpace
{
    public static string AddSpace(string str)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < str.Length; i++)
        {
            builder.Append(str[i] + " ");
        }

        // Removes the trailing space, so "abc" becomes "a b c".
        builder.Remove(builder.Length - 1, 1);
        return builder.ToString();
    }
}
