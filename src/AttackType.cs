/// <summary>
/// Enumerates four attack kinds: light, parry, skill and ultimate.
/// </summary>
public enum AttackType
{
    Light,
    Parry,
    Skill,
    Ultimate
}
