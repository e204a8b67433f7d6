/// <summary>
/// Five tile kinds: floor, under, wall, door and column.
/// </summary>
public enum TileType
{
    Floor,
    Under,
    Wall,
    Door,
    Column
}
