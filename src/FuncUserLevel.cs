public static class FuncUserLevel
{
    // Paid once per mode, on the first clear of a song.
    public static int FirstPlayEXP = 100;
    public static int FirstPlayDiamond = 20;
}
