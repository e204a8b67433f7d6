/// <summary>
/// Three currency kinds, used for example as the currency of a room level's price.
/// </summary>
public enum ResourceType
{
    Gold,
    Souls,
    HeroicSouls
}
