// Stand-in for Apex Path's grids (GridComponent registered with GridManager, cells that hold their values) and dynamic obstacles (hold values).
using System.Collections.Generic;
using Apex.Units;
using UnityEngine;

namespace Apex.WorldGeometry
{
    public interface IGrid
    {
        Bounds bounds { get; }
        bool Contains(Vector3 position);
        Cell GetNearestWalkableCell(Vector3 position, Vector3 inRangeOf, bool requireWalkableFromPosition, int maxCellDistance, IUnitProperties unitProps);
    }

    public class Cell
    {
        public Cell(IGrid parent, int matrixPosX, int matrixPosZ, Vector3 position)
        {
            this.parent = parent;
            this.matrixPosX = matrixPosX;
            this.matrixPosZ = matrixPosZ;
            this.position = position;
        }

        public IGrid parent { get; }
        public int matrixPosX { get; }
        public int matrixPosZ { get; }
        public Vector3 position { get; }
        public bool isPermanentlyBlocked { get; set; }
        public bool isWalkable => !isPermanentlyBlocked;
    }

    // The grid is centred on transform.position + originOffset; cells are laid out on the x/z plane at that height.
    public class GridComponent : MonoBehaviour, IGrid
    {
        public int sizeX = 10;
        public int sizeZ = 10;
        public float cellSize = 2f;
        public Vector3 originOffset;
        public float lowerBoundary = 1f;
        public float upperBoundary = 10f;
        Cell[,] cells;
        Vector3 builtCorner;
        float builtCellSize;

        public Vector3 origin => transform.position + originOffset;
        public Bounds bounds => new Bounds(origin + Vector3.up * ((upperBoundary - lowerBoundary) * 0.5f),
            new Vector3(sizeX * cellSize, lowerBoundary + upperBoundary, sizeZ * cellSize));

        void OnEnable() => GridManager.instance.RegisterGrid(this);
        void OnDisable() => GridManager.instance.UnregisterGrid(this);

        public bool Contains(Vector3 position) => bounds.Contains(position);

        Vector3 Corner => origin - new Vector3(sizeX * cellSize, 0f, sizeZ * cellSize) * 0.5f;

        public Cell CellAt(int x, int z)
        {
            if (x < 0 || z < 0 || x >= sizeX || z >= sizeZ) return null;
            Vector3 corner = Corner;
            if (cells == null || cells.GetLength(0) != sizeX || cells.GetLength(1) != sizeZ || builtCorner != corner || builtCellSize != cellSize)
            {
                cells = new Cell[sizeX, sizeZ];
                builtCorner = corner;
                builtCellSize = cellSize;
            }
            // Cells are made on first use and start walkable, because nothing scans the scene;
            // Apex marks blocked cells from scene geometry when the grid is built.
            return cells[x, z] ??= new Cell(this, x, z, corner + new Vector3((x + 0.5f) * cellSize, 0f, (z + 0.5f) * cellSize));
        }

        public Cell GetCell(Vector3 position, bool adjustToBounds = false)
        {
            Vector3 local = position - Corner;
            int x = Mathf.FloorToInt(local.x / cellSize), z = Mathf.FloorToInt(local.z / cellSize);
            if (adjustToBounds) { x = Mathf.Clamp(x, 0, sizeX - 1); z = Mathf.Clamp(z, 0, sizeZ - 1); }
            return CellAt(x, z);
        }

        // The walkable cell nearest to position within maxCellDistance cells (inRangeOf and the other arguments are not used).
        public Cell GetNearestWalkableCell(Vector3 position, Vector3 inRangeOf, bool requireWalkableFromPosition, int maxCellDistance, IUnitProperties unitProps)
        {
            Cell start = GetCell(position, true);
            if (start == null || start.isWalkable) return start;
            Cell best = null;
            float bestDistance = float.MaxValue;
            for (int dx = -maxCellDistance; dx <= maxCellDistance; dx++)
                for (int dz = -maxCellDistance; dz <= maxCellDistance; dz++)
                {
                    Cell c = CellAt(start.matrixPosX + dx, start.matrixPosZ + dz);
                    if (c == null || !c.isWalkable) continue;
                    float d = (c.position - position).sqrMagnitude;
                    if (d < bestDistance) { bestDistance = d; best = c; }
                }
            return best;
        }
    }

    public sealed class GridManager
    {
        public static readonly GridManager instance = new GridManager();
        readonly List<IGrid> registered = new List<IGrid>();

        public IEnumerable<IGrid> grids => registered.ToArray();

        public void RegisterGrid(IGrid grid) { if (!registered.Contains(grid)) registered.Add(grid); }
        public void UnregisterGrid(IGrid grid) => registered.Remove(grid);
        internal void Clear() => registered.Clear();

        public IGrid GetGrid(Vector3 position)
        {
            foreach (var g in registered) if (g.Contains(position)) return g;
            return null;
        }
    }

    public abstract class DynamicObstacleBase : MonoBehaviour
    {
        public enum UpdateMode { OnRequest, FixedInterval, OnMovement }

        public UpdateMode updateMode = UpdateMode.OnMovement;
        public bool updatesActive { get; private set; }
        public float? updateInterval { get; private set; }
        public bool repeatingUpdates { get; private set; }

        public void ActivateUpdates(float? interval, bool repeating)
        {
            // Only records the settings, so this obstacle never blocks a cell, unlike Apex, where
            // an active dynamic obstacle blocks the grid cells it covers.
            updatesActive = true;
            updateInterval = interval;
            repeatingUpdates = repeating;
        }
    }

    public class DynamicObstacle : DynamicObstacleBase { }
}
