// Stand-in for UnityEngine.Tilemaps.Tilemap, TileBase and Tile (Unity engine), written for this project.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    // Cells map through the Grid on this object or a parent.
    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        /// <summary>
        /// origin and size change only when set; Unity's Tilemap grows its bounds by itself when a
        /// tile is set outside them.
        /// </summary>
        public Vector3Int origin { get; set; }
        public Vector3Int size { get; set; }

        Grid Grid => GetComponentInParent<Grid>();
        public override Vector3Int WorldToCell(Vector3 worldPosition) => Grid.WorldToCell(worldPosition);
        public override Vector3 CellToWorld(Vector3Int cellPosition) => Grid.CellToWorld(cellPosition);
        public override Vector3 GetCellCenterWorld(Vector3Int cellPosition) => Grid.GetCellCenterWorld(cellPosition);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public void ClearAllTiles() => tiles.Clear();

        // Drops the tiles outside origin .. origin + size.
        public void ResizeBounds()
        {
            Vector3Int lo = origin, hi = origin + size;
            foreach (var c in tiles.Keys.ToList())
                if (c.x < lo.x || c.y < lo.y || c.z < lo.z || c.x >= hi.x || c.y >= hi.y || c.z >= hi.z) tiles.Remove(c);
        }
    }
}
