/// <summary>
/// Behaves exactly as AttackState, inheriting its combo timing unchanged.
/// </summary>
public class HealState : AttackState
{
}
