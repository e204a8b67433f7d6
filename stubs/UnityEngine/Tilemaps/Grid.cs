// Stand-in for UnityEngine.GridLayout and UnityEngine.Grid (Unity engine), written for this project.
// The grid lies flat: a cell (x, y) covers world x in [x*size.x, (x+1)*size.x) and world z in [y*size.y, (y+1)*size.y)
// from the grid's position; cell z counts world y in steps of size.z (0 when size.z is 0).
namespace UnityEngine
{
    public abstract class GridLayout : Behaviour
    {
        public abstract Vector3Int WorldToCell(Vector3 worldPosition);
        public abstract Vector3 CellToWorld(Vector3Int cellPosition);
        public abstract Vector3 GetCellCenterWorld(Vector3Int position);
    }

    public class Grid : GridLayout
    {
        [SerializeField] Vector3 m_CellSize = new Vector3(1f, 1f, 0f);
        public Vector3 cellSize { get => m_CellSize; set => m_CellSize = value; }

        public override Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 p = worldPosition - transform.position, s = m_CellSize;
            return new Vector3Int(Mathf.FloorToInt(p.x / s.x), Mathf.FloorToInt(p.z / s.y), s.z != 0f ? Mathf.FloorToInt(p.y / s.z) : 0);
        }

        public override Vector3 CellToWorld(Vector3Int c) =>
            transform.position + new Vector3(c.x * m_CellSize.x, c.z * m_CellSize.z, c.y * m_CellSize.y);

        public override Vector3 GetCellCenterWorld(Vector3Int c) =>
            CellToWorld(c) + new Vector3(m_CellSize.x, m_CellSize.z, m_CellSize.y) * 0.5f;
    }
}
