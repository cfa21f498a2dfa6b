public static class TileFreeRotateController
{
    /// <summary>The inner radius of a free rotation, as a fraction of half a tile.</summary>
    public const float NormalizeTileClamp = 0.5f;
}
