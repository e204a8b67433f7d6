/// <summary>
/// Empty event type marking the start of a combat; it carries no data.
/// </summary>
public struct OnCombatStarted : IEvent
{
}
