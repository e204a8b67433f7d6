/// <summary>
/// Empty event type marking the end of a round; it carries no data.
/// </summary>
public struct OnRoundEnd : IEvent
{
}
