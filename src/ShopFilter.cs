/// <summary>
/// Four shop filters: everything, or only rooms, units or traps.
/// </summary>
public enum ShopFilter 
{
    All, Rooms, Units, Traps
}
