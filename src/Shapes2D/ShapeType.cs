namespace Shapes2D
{
    /// <summary>
    /// Ellipse, Polygon, Rectangle, Triangle, or Path meshes.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Ellipse is zero and therefore the default shape type.
        /// </summary>
        Ellipse = 0,
        Polygon = 1,
        Rectangle = 2,
        Triangle = 3,
        Path = 4,
    }
}
