using System;
using System.Collections.Generic;
using StringStore;

namespace App
{
    public class LabelRecord
    {
        public string  FileName;
        public int     FileIndex;
        public int     Address;
        public int     LineNumber;

        public LabelRecord()
        {
        }
    }

    /// <summary>
    /// One record per statement that emits bytes: its paged address, line and file. Each file
    /// name gets a numeric id. Every add is recorded, including repeated names.
    /// </summary>
    public class LabelRecordTable
    {
        public Dictionary<string, int>  FileIndexes;
        public List<LabelRecord>        Records;
        public int                      NextFileIndex;
        public bool                     HasChanges;

        public LabelRecordTable()
        {
            Reset();
        }

        /// <summary>
        /// A repeated name keeps the id from its first add but still appends a new record. Records
        /// can therefore hold a name several times while FileIndexes holds it once.
        /// </summary>
        public void AddRecord(int address, int line, string name)
        {
            int id = -1;

            // Look up or create a file ID
            if(!FileIndexes.TryGetValue(name, out id))
            {
                // Ids start at 0 after Reset and rise by one per distinct name. For example,
                // adding A, B, A gives ids 0, 1, 0.
                id = NextFileIndex++;
                FileIndexes.Add(name, id);
            }

            // Create record
            LabelRecord record = new LabelRecord();
            record.FileName     = name;
            record.FileIndex    = id;
            record.LineNumber   = line;
            record.Address      = address;

            // Add
            Records.Add(record);
        }

        /// <summary>
        /// Assigns new collections rather than clearing the old ones, so references taken earlier
        /// keep their old contents.
        /// </summary>
        public void Reset()
        {
            FileIndexes     = new Dictionary<string, int>();
            Records         = new List<LabelRecord>();
            NextFileIndex   = 0;
            HasChanges      = false;
        }
    }

    public class Bank
    {
        public int      MemoryOffset;
        public int      Origin;
        public int      Page;
        public int      ActiveOffset;
        public int      ActiveAddress;
        public string   Name;

        public Bank()
        {
            MemoryOffset    = 0;
            Origin          = 0;
            Page            = 0;
            ActiveOffset    = 0;
            ActiveAddress   = 0;
            Name            = StringTable.GetString4();
        }
    }

    public static class BankRegistry
    {
        public static Dictionary<string, Bank>    Banks;

        public static void Initialize()
        {
            Banks = new Dictionary<string, Bank>();
        }

        public static Bank FindBank(string name)
        {
            Bank segment = null;
            if(Banks.TryGetValue(name, out segment))
            {
                return segment;
            }

            return null;
        }

        /// <summary>
        /// An already registered name is logged and gives null, leaving the existing segment
        /// unchanged.
        /// </summary>
        public static Bank CreateBank(string name, int bank, int offset, int origin)
        {
            // Error if segment already defined
            Bank segment = FindBank(name);
            if(segment != null)
            {
                Logger.Print(string.Format(StringTable.GetString506(), name));
                return null;
            }

            // Setup and add segment
            segment = new Bank();
            Banks.Add(name, segment);

            // Maps bank 0..15 to a page. Banks 0 and 4 both give 2, and banks 1 and 5 both give 3.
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

            segment.Page            = bank;
            // Each page spans 8192 bytes of memory above 16384. For example, bank 2 gives page 6,
            // and with offset 256 the memory offset is 6*8192+16384+256 = 65792.
            segment.MemoryOffset    = bank * 8192 + 16384 + offset;
            segment.Origin          = origin;
            segment.ActiveOffset    = segment.MemoryOffset;
            segment.ActiveAddress   = origin;
            segment.Name            = name;

            return segment;
        }

        /// <summary>
        /// Rewinds every segment's active offset and address to their starting values and leaves no
        /// segment selected.
        /// </summary>
        public static void RewindBanks()
        {
            foreach(KeyValuePair<string, Bank> pair in Banks)
            {
                Bank segment            = pair.Value;
                segment.ActiveOffset    = segment.MemoryOffset;
                segment.ActiveAddress   = segment.Origin;
            }

            EngineState.CurrentBank = null;
        }

        /// <summary>
        /// Before switching, the outgoing segment stores EngineState.MemoryOffset and Address as its
        /// active offset and address. Selecting it again resumes from there.
        /// </summary>
        public static Bank SelectBank(string name)
        {
            // End now if there was a segment
            if(EngineState.CurrentBank != null)
            {
                EngineState.PreviousAddress             = EngineState.Address;
                EngineState.CurrentBank.ActiveOffset    = EngineState.MemoryOffset;
                EngineState.CurrentBank.ActiveAddress   = EngineState.Address;
                EngineState.CurrentBank                 = null;
            }

            // This name only deselects, with no lookup and no log.
            if(name == StringTable.GetString4())
            {
                return null;
            }

            // Try to find the new segment
            Bank segment = FindBank(name);
            // The previous segment is already deselected here, so an unknown name leaves no segment
            // selected.
            if(segment == null)
            {
                Logger.Print(string.Format(StringTable.GetString507(), name));
                return null;
            }

            EngineState.CurrentBank     = segment;
            EngineState.MemoryOffset    = EngineState.CurrentBank.ActiveOffset;
            EngineState.Address         = EngineState.CurrentBank.ActiveAddress;
            return segment;
        }

        /// <summary>
        /// CurrentBank is cleared as well, so a later SelectBank cannot write back into a removed segment.
        /// </summary>
        public static void ClearBanks()
        {
            Banks.Clear();
            EngineState.CurrentBank = null;
        }
    }
}
