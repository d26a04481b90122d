// Stand-in for the Unity engine: tilemaps as a plain dictionary of cells, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        /// <summary>
        /// The stub lets cellSize be set, whereas in Unity a tilemap's cellSize is read-only and
        /// comes from its parent Grid.
        /// </summary>
        [field: SerializeField] public Vector3 cellSize { get; set; } = new Vector3(1, 1, 0);
        [field: SerializeField] public Color color { get; set; } = Color.white;

        // Grows with SetTile and shrinks only on CompressBounds, as in Unity.
        public BoundsInt cellBounds { get; private set; }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                tiles.Remove(position);
                return;
            }
            tiles[position] = tile;
            Vector3Int p = cellBounds.position, s = cellBounds.size;
            if (s.x == 0 || s.y == 0 || s.z == 0)
            {
                cellBounds = new BoundsInt(position, new Vector3Int(1, 1, 1));
                return;
            }
            int x0 = Math.Min(p.x, position.x), y0 = Math.Min(p.y, position.y), z0 = Math.Min(p.z, position.z);
            int x1 = Math.Max(p.x + s.x, position.x + 1), y1 = Math.Max(p.y + s.y, position.y + 1), z1 = Math.Max(p.z + s.z, position.z + 1);
            cellBounds = new BoundsInt(new Vector3Int(x0, y0, z0), new Vector3Int(x1 - x0, y1 - y0, z1 - z0));
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) ? t : null;

        // Shrinks cellBounds to the cells that hold a tile.
        public void CompressBounds()
        {
            cellBounds = new BoundsInt();
            foreach (Vector3Int p in new List<Vector3Int>(tiles.Keys))
            {
                SetTile(p, tiles[p]);
            }
        }
    }
}
