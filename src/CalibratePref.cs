using UnityEngine;

public static class CalibratePref
{
    private static string CalibrateKey = "Calibrate";
    /// <summary>
    /// Starts at NaN, so the first read loads the stored pref.
    /// </summary>
    private static float _Calibrate = float.NaN;

    public static float Calibrate
    {
        get
        {
            // Lazy load from PlayerPrefs, default 0, only when the cached value is NaN.
            if (float.IsNaN(_Calibrate)) 
			{
				_Calibrate = PlayerPrefs.GetFloat(CalibrateKey, 0);
			}
            return _Calibrate;
        }
        set
        {
            // Negatives clamp to 0, and values round to three decimals, e.g. 0.12345 becomes
            // 0.123.
            _Calibrate = Mathf.RoundToInt(Mathf.Max(value, 0) * 1000) / 1000.0f;
            PlayerPrefs.SetFloat(CalibrateKey, _Calibrate);
            PlayerPrefs.Save();
        }
    }

}
