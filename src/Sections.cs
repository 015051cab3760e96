using System.Collections.Generic;
using System.IO;
using System.Text;
using StringStore;

namespace App
{
    public class Entry
    {
        public EntryKind    Kind;
        public long         Value;
        public long         Size;
        public long         Limit;
        public int          Status;
        public ByteBuffer   Owner;
        public string       Group;
        public int          Revision;
        public string       Name;

        public Entry()
        {
            Kind            = EntryKind.Public;
            Value           = 0;
            Size            = 0;
            Limit           = 0;
            Status          = 0;
            Group           = StringTable.GetString4();
            Revision        = 0;
            Name            = StringTable.GetString4();
        }
    }

    /// <summary>
    /// Labels keyed by their expanded name. Names starting with any of three marker strings are
    /// local and are stored under the last global label.
    /// </summary>
    public static class EntryStore
    {
        public static Dictionary<string, Entry>   Entries;
        public static Entry                       CurrentEntry;
        public static string                      CurrentPrefix;
        public static int                         Counter;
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

        /// <summary>
        /// AddEntry rejects local labels while Prefix still holds this initial value, which means
        /// no global label has been defined yet.
        /// </summary>
        public static void ResetStore()
        {
            Entries             = new Dictionary<string, Entry>();
            Counter             = 0;
            Prefix              = StringTable.GetString508();
            CurrentEntry        = null;
        }

        /// <summary>
        /// Unlike AddEntry and RemoveEntry, this does not upper-case the name. A hit also sets
        /// CurrentEntry; a miss leaves it unchanged.
        /// </summary>
        public static Entry FindEntry(string name)
        {
            string name_exp = StringTable.GetString4();
            if((name.StartsWith(StringTable.GetString509())) ||
               (name.StartsWith(StringTable.GetString510())) ||
               (name.StartsWith(StringTable.GetString511())))
            {
                // For prefix P, local name N and flags 3, the key is P+N+"3". Flags of 0 add
                // nothing.
                name_exp = string.Copy(Prefix);
                name_exp += name;
                if(EngineState.GetFlags() != 0)
                    name_exp += EngineState.GetFlags().ToString();
            }
            else
            {
                name_exp = name;
            }

            Entry entry = null;
            if(Entries.TryGetValue(name_exp, out entry))
            {
                CurrentEntry = entry;
                return entry;
            }

            return null;
        }

        /// <summary>
        /// Gives null for a local label with no global label yet, which is logged. It also gives
        /// null for an existing name, which is not logged. In the second case LastCreated points to
        /// the existing entry.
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
                if(Prefix == StringTable.GetString508())
                {
                    Logger.Print(new object[] { string.Format(StringTable.GetString512(), name, 
                                                             EngineState.Context.LineNumber,
                                                             EngineState.Context.FileName) });
                    LastCreated = null;
                    return null;
                }

                name_exp = Prefix + name;
                if(EngineState.GetFlags() != 0)
                    name_exp += EngineState.GetFlags().ToString();
            }
            else
            {
                name_exp = name;
            }

            // Find existing entry
            Entry entry = FindEntry(name);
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
            entry.Status = 0;
            Entries.Add(name_exp, entry);

            // Not Local Label?
            if(!name.StartsWith(StringTable.GetString509()) &&
               !name.StartsWith(StringTable.GetString510()) &&
               !name.StartsWith(StringTable.GetString511()) &&
               !keep_prefix)
            {
                Prefix = name;
            }

            return entry;
        }

        public static bool RemoveEntry(string name)
        {
            name = name.ToUpper();
            string name_exp = StringTable.GetString4();
            if((name.StartsWith(StringTable.GetString509())) ||
               (name.StartsWith(StringTable.GetString510())) ||
               (name.StartsWith(StringTable.GetString511())))
            {
                name_exp = Prefix + name;
                if(EngineState.GetFlags() != 0)
                    name_exp += EngineState.GetFlags().ToString();
            }
            else
            {
                name_exp = name;
            }

            // A name that is not found gives false and removes nothing.
            if(FindEntry(name) == null)
            {
                return false;
            }

            Entries.Remove(name_exp);
            return true;
        }

        /// <summary>
        /// Writes each distinct import name once, then one line per record. A name added several
        /// times appears once in the first part and repeatedly in the second.
        /// </summary>
        public static void AppendSymbols(StringBuilder sb, SymbolTable sly)
        {
            sb.AppendLine(StringTable.GetString513());

            // Import Strings + ID
            foreach(KeyValuePair<string, int> pair3 in sly.IndexByText)
            {
                sb.AppendLine(pair3.Key);
            }

            // Imports
            sb.AppendLine(StringTable.GetString514());

            foreach(SymbolRecord im in sly.Records)
            {
                string s_im = string.Format(StringTable.GetString515(),
                                            im.Line,
                                            im.Column,
                                            im.Index);
                sb.AppendLine(s_im);
            }

            sb.AppendLine(StringTable.GetString516());
        }

        public static void SaveToFile(string dir, string fname, SymbolTable sly)
        {
            StringBuilder sb = new StringBuilder(65536);
            
            sb.AppendLine(StringTable.GetString517());

            // Entries
            foreach(KeyValuePair<string, Entry> pair in Entries)
            {
                Entry sym = pair.Value;

                // Import and Common both write type 1. Any other kind writes -1.
                int sty = 0;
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

                string s_sym = string.Format(StringTable.GetString518(),
                                             sym.Value, 
                                             sym.Status, 
                                             sty, 
                                             sym.Name);
                sb.AppendLine(s_sym);
            }


            // Import + Export
            AppendSymbols(sb, sly);

            // The two parts are joined with no separator, so dir must end with one. An existing
            // file is overwritten.
            File.WriteAllText(dir + fname, sb.ToString());
        }
    }
}
