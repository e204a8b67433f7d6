namespace Shapes2D
{
    /// <summary>
    /// Linear, Cylindrical, or Radial gradients.
    /// </summary>
    public enum GradientType
    {
        /// <summary>
        /// Linear is zero, the default for an unset field.
        /// </summary>
        Linear = 0,
        Cylindrical = 1,
        Radial = 2,
    }
}
