namespace Shapes2D
{
    /// <summary>
    /// The various fill modes available in Shapes.
    /// </summary>
    public enum FillType
    {
        /// <summary>
        /// Explicit numbers fix the stored values; keep them when adding modes.
        /// </summary>
        None = 0,
        MatchOutlineColor = 1,
        SolidColor = 2,
        Gradient = 3,
        Grid = 4,
        CheckerBoard = 5,
        Stripes = 6,
        Texture = 7,
    }
}
