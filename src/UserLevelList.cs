using DanceTree;

public static class UserLevelList
{
    public static IntPreference EXP = new IntPreference("EXP");

    /// <summary>The EXP each level starts at: level 1 at 0.</summary>
    public static int[] LevelEXP = { 0, 100, 300, 600, 1000, 1500 };

    public static int Level(int exp)
    {
        int level = 0;
        while (level < LevelEXP.Length && exp >= LevelEXP[level])
        {
            level++;
        }
        return level;
    }
}
