/// <summary>
/// Distinguishes three building kinds: normal, entrance and boss.
/// </summary>
public enum BuildingType
{
    Normal,
    Entrance,
    Boss
}
