/*
 * Shape presets with explicit values: Custom, shapes with three to twelve sides, then Star and
 * Arrow.
 */
namespace Shapes2D
{
    public enum PolygonPreset
    {
        Custom = 0,
        /// <summary>
        /// From Triangle through Dodecagon, each value is the side count minus two, so Hexagon is
        /// 4.
        /// </summary>
        Triangle = 1,
        Diamond = 2,
        Pentagon = 3,
        Hexagon = 4,
        Heptagon = 5,
        Octagon = 6,
        Nonagon = 7,
        Decagon = 8,
        Hendecagon = 9,
        Dodecagon = 10,
        Star = 11,
        Arrow = 12,
    }
}
