/*
 * Stores a level layout asset as a width × height grid of cells in one flat array indexed x + y *
 * width; each cell holds an active flag, a tier, a tile type and stair facing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSectorLayout", menuName = "Modular Architect/Level Layout")]
public class LevelGridData : ScriptableObject
{
    public int width = 10;
    public int height = 10;

    [System.Serializable]
    public struct GridCell
    {
        public bool isActive;
        public int tier;
        public int tileType;
        
        public bool isStair;
        public int rotationIndex; // 0..3
    }

    [HideInInspector] public GridCell[] cells;

    public void Resize(int newW, int newH)
    {
        GridCell[] newCells = new GridCell[newW * newH];
        if (cells != null && cells.Length > 0)
        {
            for (int y = 0; y < Mathf.Min(height, newH); y++)
            {
                for (int x = 0; x < Mathf.Min(width, newW); x++)
                {
                    // Only the area both sizes share is copied, so cells keep their x, y: with
                    // width 10 resized to 5, cell (3, 2) moves from index 23 to 13, and added
                    // cells start inactive.
                    int oldIdx = x + y * width;
                    int newIdx = x + y * newW;
                    if (oldIdx < cells.Length && newIdx < newCells.Length)
                        newCells[newIdx] = cells[oldIdx];
                }
            }
        }
        cells = newCells;
        width = newW;
        height = newH;
    }
}
