/// <summary>
/// Empty event type marking the start of a round; it carries no data.
/// </summary>
public struct OnRoundStart : IEvent
{
}
