/*
 * Horizontal or vertical direction for a gradient, with explicit integer values 0 and 1.
 */
namespace Shapes2D
{
    public enum GradientAxis
    {
        Horizontal = 0,
        Vertical = 1,
    }
}
