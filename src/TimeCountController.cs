/*
 * Sets the Top bar's width to a fraction of Bottom's width; an amount of 0.25 on a 400-wide Bottom
 * gives 100.
 */
using UnityEngine;

public class TimeCountController : MonoBehaviour
{
   public RectTransform Bottom;
   public RectTransform Top;

   void Start()
   {
      
   }

   public void SetAmount(float amount)
   {
      Top.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Bottom.rect.width * amount);
   }
}
