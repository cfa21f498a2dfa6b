/*
 * Stores the chosen Easy or Hard mode as an int preference; the casts map Easy to 0 and Hard to 1.
 */
using DanceTree;

public static class ModePref
{
    public enum Mode
    {
        Easy,
        Hard
    }

    private static IntPreference ModePreference = new IntPreference("Mode");

    public static Mode mode
    {
        get { return (Mode)ModePreference.value; }
        set { ModePreference.value = (int)value; }
    }
}
