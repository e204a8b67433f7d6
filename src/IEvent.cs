/// <summary>
/// Marker for the payloads carried by GameEvents.
/// </summary>
public interface IEvent
{
}
