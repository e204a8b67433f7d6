/// <summary>
/// Two cooldown kinds: one measured in time, one in rounds.
/// </summary>
public enum CooldownType
{
    Time,
    Round,
}
