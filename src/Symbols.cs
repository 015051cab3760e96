using System;
using System.Collections.Generic;
using StringStore;

namespace App
{
    public class SymbolRecord
    {
        public string  Text;
        public int     Index;
        public int     Line;
        public int     Column;

        public SymbolRecord()
        {
        }
    }

    /// <summary>
    /// Assigns numeric ids to import names. Every add is recorded, including repeated names.
    /// </summary>
    public class SymbolTable
    {
        public Dictionary<string, int>  IndexByText;
        public List<SymbolRecord>       Records;
        public int                      NextIndex;
        public bool                     HasChanges;

        public SymbolTable()
        {
            Reset();
        }

        /// <summary>
        /// A repeated name keeps the id from its first add but still appends a new record. Records
        /// can therefore hold a name several times while IndexByText holds it once. val is stored
        /// in Line and flags in Column.
        /// </summary>
        public void AddRecord(int val, int flags, string name)
        {
            int id = -1;

            // Look up or create an import ID
            if(!IndexByText.TryGetValue(name, out id))
            {
                // Ids start at 0 after Reset and rise by one per distinct name. For example,
                // adding A, B, A gives ids 0, 1, 0.
                id = NextIndex++;
                IndexByText.Add(name, id);
            }

            // Create import
            SymbolRecord im = new SymbolRecord();
            im.Text         = name;
            im.Index        = id;
            im.Column       = flags;
            im.Line         = val;

            // Add
            Records.Add(im);
        }

        /// <summary>
        /// Assigns new collections rather than clearing the old ones, so references taken earlier
        /// keep their old contents.
        /// </summary>
        public void Reset()
        {
            IndexByText     = new Dictionary<string, int>();
            Records         = new List<SymbolRecord>();
            NextIndex       = 0;
            HasChanges      = false;
        }
    }

    public class Cell2
    {
        public int      Address;
        public int      Group;
        public int      Code;
        public int      ActiveAddress;
        public int      ActiveGroup;
        public string   Label;

        public Cell2()
        {
            Address         = 0;
            Group           = 0;
            Code            = 0;
            ActiveAddress   = 0;
            ActiveGroup     = 0;
            Label           = StringTable.GetString4();
        }
    }

    public static class CellRegistry
    {
        public static Dictionary<string, Cell2>    Cells;

        public static void Initialize()
        {
            Cells = new Dictionary<string, Cell2>();
        }

        public static Cell2 FindCell(string name)
        {
            Cell2 cell = null;
            if(Cells.TryGetValue(name, out cell))
            {
                return cell;
            }

            return null;
        }

        /// <summary>
        /// An already registered name is logged and gives null, leaving the existing cell
        /// unchanged.
        /// </summary>
        public static Cell2 CreateCell(string name, int bank, int loc, int group)
        {
            // Error if cell already defined
            Cell2 cell = FindCell(name);
            if(cell != null)
            {
                Logger.Print(new object[] { string.Format(StringTable.GetString506(), name) });
                return null;
            }

            // Setup and add cell
            cell = new Cell2();
            Cells.Add(name, cell);

            // Maps bank 0..15 to a code. Banks 0 and 4 both give 2, and banks 1 and 5 both give 3.
            // Values outside 0..15 are kept as they are.
            switch(bank)
            {
                case 0:
                {
                    bank = 2;
                    break;
                }
                case 1:
                {
                    bank = 3;
                    break;
                }
                case 2:
                {
                    bank = 6;
                    break;
                }
                case 3:
                {
                    bank = 7;
                    break;
                }
                case 4:
                {
                    bank = 2;
                    break;
                }
                case 5:
                {
                    bank = 3;
                    break;
                }
                case 6:
                {
                    bank = 8;
                    break;
                }
                case 7:
                {
                    bank = 9;
                    break;
                }
                case 8:
                {
                    bank = 10;
                    break;
                }
                case 9:
                {
                    bank = 11;
                    break;
                }
                case 10:
                {
                    bank = 0;
                    break;
                }
                case 11:
                {
                    bank = 1;
                    break;
                }
                case 12:
                {
                    bank = 12;
                    break;
                }
                case 13:
                {
                    bank = 13;
                    break;
                }
                case 14:
                {
                    bank = 14;
                    break;
                }
                case 15:
                {
                    bank = 15;
                    break;
                }
            }

            cell.Code             = bank;
            // Each code spans 8192 addresses above 16384. For example, bank 2 gives code 6, and
            // with loc 256 the address is 6*8192+16384+256 = 65792.
            cell.Address          = bank * 8192 + 16384 + loc;
            cell.Group            = group;
            cell.ActiveAddress    = cell.Address;
            cell.ActiveGroup      = group;
            cell.Label            = name;

            return cell;
        }

        /// <summary>
        /// Rewinds every cell's active address and group to their starting values and leaves no
        /// cell selected.
        /// </summary>
        public static void CommitCells()
        {
            foreach(KeyValuePair<string, Cell2> pair in Cells)
            {
                Cell2 cell          = pair.Value;
                cell.ActiveAddress  = cell.Address;
                cell.ActiveGroup    = cell.Group;
            }

            EngineState.Pool = null;
        }

        /// <summary>
        /// Before switching, the outgoing cell stores EngineState.Line and Limit as its active
        /// address and group. Selecting it again resumes from there.
        /// </summary>
        public static Cell2 SelectCell(string name)
        {
            // End now if there was a cell
            if(EngineState.Pool != null)
            {
                EngineState.Position            = EngineState.Limit;
                EngineState.Pool.ActiveAddress  = EngineState.Line;
                EngineState.Pool.ActiveGroup    = EngineState.Limit;
                EngineState.Pool                = null;
            }

            // This name only deselects, with no lookup and no log.
            if(name == StringTable.GetString4())
            {
                return null;
            }

            // Try to find the new cell
            Cell2 cell = FindCell(name);
            // The previous cell is already deselected here, so an unknown name leaves no cell
            // selected.
            if(cell == null)
            {
                Logger.Print(new object[] { string.Format(StringTable.GetString507(), name) });
                return null;
            }

            EngineState.Pool    = cell;
            EngineState.Line    = EngineState.Pool.ActiveAddress;
            EngineState.Limit   = EngineState.Pool.ActiveGroup;
            return cell;
        }

        /// <summary>
        /// Pool is cleared as well, so a later SelectCell cannot write back into a removed cell.
        /// </summary>
        public static void ClearCells()
        {
            Cells.Clear();
            EngineState.Pool = null;
        }
    }
}
