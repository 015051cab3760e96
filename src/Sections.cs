/*
 * Keeps a global dictionary of named entries and writes it, along with a label record table, to a
 * text file. Names that start with one of three marker strings from StringTable are local. They
 * are keyed under the current prefix, which is the last non-local name added, plus the expansion
 * number when it is nonzero. ResetStore must run before any lookup, because it creates the
 * dictionary and clears the prefix. SaveToFile writes a header, one line per entry with a numeric
 * kind code, and then the file names and records from AppendRecords.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using StringStore;

namespace App
{
    /// <summary>
    /// A named value with its kind and paged address; SaveToFile writes only Name, Value, Kind and
    /// PagedAddress.
    /// </summary>
    public class Entry
    {
        public EntryKind    Kind;
        public long         Value;
        public long         End;
        public long         Step;
        public int          PagedAddress;
        public ByteBuffer   Body;
        public string       FileName;
        public int          LineNumber;
        public string       Name;

        /// <summary>
        /// Defaults to Public with zeroed numbers; both strings come from StringTable and Body
        /// stays null.
        /// </summary>
        public Entry()
        {
            Kind            = EntryKind.Public;
            Value           = 0;
            End             = 0;
            Step            = 0;
            PagedAddress    = 0;
            FileName        = StringTable.GetString4();
            LineNumber      = 0;
            Name            = StringTable.GetString4();
        }
    }

    public static class EntryStore
    {
        /// <summary>
        /// Uppercased name for non-local entries; prefix plus name plus any expansion number for
        /// local ones.
        /// </summary>
        public static Dictionary<string, Entry>   Entries;
        /// <summary>
        /// Set by each successful FindEntry, including the lookups made inside AddEntry and
        /// RemoveEntry.
        /// </summary>
        public static Entry                       CurrentEntry;
        public static string                      CurrentPrefix;
        public static int                         Counter;
        /// <summary>
        /// The new entry, the existing one when the name is taken, or null when a local name has no
        /// prefix.
        /// </summary>
        public static Entry                       LastCreated;

        public static string Prefix
        {
            get
            {
                return CurrentPrefix;
            }
            set
            {
                CurrentPrefix = value;
            }
        }

        public static void ResetStore()
        {
            Entries             = new Dictionary<string, Entry>();
            Counter             = 0;
            // AddEntry compares Prefix against this value to tell that no non-local name has been
            // added yet.
            Prefix              = StringTable.GetString508();
            CurrentEntry        = null;
        }

        /// <summary>
        /// Does not uppercase the name, so keys match only for upper-case input, as AddEntry and
        /// RemoveEntry pass.
        /// </summary>
        public static Entry FindEntry(string name)
        {
            string name_exp = StringTable.GetString4();
            if((name.StartsWith(StringTable.GetString509())) ||
               (name.StartsWith(StringTable.GetString510())) ||
               (name.StartsWith(StringTable.GetString511())))
            {
                // For prefix P, local name N and expansion 3, the key is P+N+"3". Expansion 0
                // adds nothing.
                name_exp = Prefix;
                name_exp += name;
                if(EngineState.GetExpansion() != 0)
                    name_exp += EngineState.GetExpansion().ToString();
            }
            else
            {
                name_exp = name;
            }

            Entry entry = null;
            // A missing key returns null and leaves CurrentEntry unchanged.
            if(Entries.TryGetValue(name_exp, out entry))
            {
                CurrentEntry = entry;
                return entry;
            }

            return null;
        }

        /// <summary>
        /// Returns the new entry, or null for a duplicate or an unscoped local name; LastCreated
        /// tells these two cases apart.
        /// </summary>
        public static Entry AddEntry(string name, long loc, EntryKind kind, bool keep_prefix = false)
        {
            // Update name
            name = name.ToUpper();
            string name_exp = StringTable.GetString4();
            if((name.StartsWith(StringTable.GetString509())) ||
               (name.StartsWith(StringTable.GetString510())) ||
               (name.StartsWith(StringTable.GetString511())))
            {
                // A local name needs an earlier non-local name to scope it, so it is logged with
                // the current line and file and refused.
                if(Prefix == StringTable.GetString508())
                {
                    Logger.Print(string.Format(StringTable.GetString512(), name,
                                               EngineState.Context.LineNumber,
                                               EngineState.Context.FileName));
                    LastCreated = null;
                    return null;
                }

                name_exp = Prefix + name;
                if(EngineState.GetExpansion() != 0)
                    name_exp += EngineState.GetExpansion().ToString();
            }
            else
            {
                name_exp = name;
            }

            // Find existing entry
            Entry entry = FindEntry(name);
            // Duplicates are never overwritten: LastCreated points at the existing entry while the
            // call returns null.
            if(entry != null)
            {
                LastCreated = entry;
                return null;
            }

            // Setup entry
            entry = new Entry();
            LastCreated = entry;
            entry.Name = name_exp;
            entry.Value = loc;
            entry.Kind = kind;
            entry.PagedAddress = 0;
            Entries.Add(name_exp, entry);

            // Not Local Label?
            if(!name.StartsWith(StringTable.GetString509()) &&
               !name.StartsWith(StringTable.GetString510()) &&
               !name.StartsWith(StringTable.GetString511()) &&
               !keep_prefix)
            {
                // Unless keep_prefix is set, a non-local name scopes later local names; after MAIN
                // is added, a local N is keyed as MAIN+N.
                Prefix = name;
            }

            return entry;
        }

        /// <summary>
        /// Builds the same key as AddEntry; returns false if it is absent, otherwise removes it and
        /// returns true.
        /// </summary>
        public static bool RemoveEntry(string name)
        {
            name = name.ToUpper();
            string name_exp = StringTable.GetString4();
            if((name.StartsWith(StringTable.GetString509())) ||
               (name.StartsWith(StringTable.GetString510())) ||
               (name.StartsWith(StringTable.GetString511())))
            {
                name_exp = Prefix + name;
                if(EngineState.GetExpansion() != 0)
                    name_exp += EngineState.GetExpansion().ToString();
            }
            else
            {
                name_exp = name;
            }

            if(FindEntry(name) == null)
            {
                return false;
            }

            Entries.Remove(name_exp);
            return true;
        }

        /// <summary>
        /// Writes each distinct file name once, then one line per record. A name added several
        /// times appears once in the first part and repeatedly in the second.
        /// </summary>
        public static void AppendRecords(StringBuilder sb, LabelRecordTable records)
        {
            sb.AppendLine(StringTable.GetString513());

            // File names
            foreach(KeyValuePair<string, int> pair in records.FileIndexes)
            {
                sb.AppendLine(pair.Key);
            }

            // Records
            sb.AppendLine(StringTable.GetString514());

            foreach(LabelRecord record in records.Records)
            {
                // The file id is the one the record table assigned when that name was first added.
                string s_record = string.Format(StringTable.GetString515(),
                                                record.Address,
                                                record.LineNumber,
                                                record.FileIndex);
                sb.AppendLine(s_record);
            }

            sb.AppendLine(StringTable.GetString516());
        }

        public static void SaveToFile(string dir, string fname, LabelRecordTable records)
        {
            // Starts with room for 65536 characters and grows as needed.
            StringBuilder sb = new StringBuilder(65536);
            
            sb.AppendLine(StringTable.GetString517());

            // Entries
            foreach(KeyValuePair<string, Entry> pair in Entries)
            {
                Entry sym = pair.Value;

                int sty = 0;
                // Kind codes: Public gives 0, Import and Common give 1, and any other kind gives
                // -1.
                switch(sym.Kind)
                {
                    case(EntryKind.Public):
                        sty = 0;
                        break;
                    case(EntryKind.Import):
                        sty = 1;
                        break;
                    case(EntryKind.Common):
                        sty = 1;
                        break;
                    default:
                        sty = -1;
                        break;
                }

                // One line per entry, in dictionary order: value, paged address, kind code and
                // expanded name.
                string s_sym = string.Format(StringTable.GetString518(),
                                             sym.Value, 
                                             sym.PagedAddress, 
                                             sty, 
                                             sym.Name);
                sb.AppendLine(s_sym);
            }


            // Label records
            AppendRecords(sb, records);

            // dir is joined to fname directly, so it must already end with a separator; an
            // existing file is overwritten.
            File.WriteAllText(dir + fname, sb.ToString());
        }
    }
}
