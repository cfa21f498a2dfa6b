/*
 * Shows the number of perfects in a row, and resets and hides the counter when the streak breaks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PerfectCountViewController : MonoBehaviour
{
    public Text text;
    public Animator anim;

    [NonSerialized] public int Perfect;

    // Start is called before the first frame update
    private void Start()
    {
        text.text = "0";
    }

    public void AddPerfect(int add)
    {
        // A zero or negative add ends the streak: the count goes to 0 and the view is hidden.
        if (add <= 0)
        {
            if (Perfect >= 0)
            {
                Perfect = 0;
                text.text = "0";
                anim.SetBool("show", false);
            }
        }
        else
        {
            anim.SetBool("show", true);
            // A positive add raises the count by exactly one, whatever its size; AddPerfect(5)
            // moves 3 to 4.
            Perfect++;
            text.text = Perfect.ToString();
            anim.SetTrigger("add");
        }
    }
}
