/// <summary>
/// Empty event type marking a lost combat; it carries no data.
/// </summary>
public struct OnCombatLost : IEvent
{
}
