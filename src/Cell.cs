/*
 * Cell holds a token kind, scan modes, a device kind and an optional link to another CellGrid, so
 * grids can nest. CellGrid is a fixed array of 128 cells read and written by int or char index.
 */
using StringStore;

namespace App
{
    /// <summary>
    /// Every cell starts with Kind and Device at TokenKind.None, Modes at ScanMode.None and no
    /// Grid.
    /// </summary>
    public class Cell
    {
        public TokenKind Kind = TokenKind.None;
        public ScanMode Modes = ScanMode.None;
        public CellGrid Grid = null;
        public TokenKind Device = TokenKind.None;

    }

    [System.Reflection.DefaultMember("Item")]
    public class CellGrid
    {
        public const int Size = 128;
        /// <summary>
        /// Each CellGrid constructor call raises this by one, and no shown code lowers it.
        /// </summary>
        public static int InstanceCount = 0;
        public Cell[] cells;

        public Cell GetCell(int index)
        {
            return cells[index];
        }

        public void SetCell(int index, Cell cell)
        {
            cells[index] = cell;
        }

        /// <summary>
        /// The char becomes its code, so 'A' reads slot 65; codes of 128 or more fall outside the
        /// array and throw IndexOutOfRangeException.
        /// </summary>
        public Cell GetCell(char index)
        {
            return cells[(int)index];
        }

        public void SetCell(char index, Cell cell)
        {
            cells[(int)index] = cell;
        }

        public CellGrid()
        {
            int i;

            cells = new Cell[128];
            // Every slot gets its own new Cell, so GetCell returns null only after SetCell stores
            // null.
            for (i = 0; i < 128; i++)
            {
                cells[i] = new Cell();
            }
            InstanceCount++;
        }
    }
}
