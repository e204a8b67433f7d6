/*
 * Declares a callback type that receives the health points before and after a change.
 */
namespace HealthSystem
{
    public delegate void HealthPointsChanged(int before, int after);
}
