using System;
using StringStore;

namespace App
{
    public static class EngineState
    {
        public const int SmallBlockSize = 8192;
        public const int LargeBlockSize = 16384;
        public const int MediumBlockSize = 4096;
        public static int Flags = 0;

        public static int GetFlags() { return Flags; }
        public static void SetFlags(int value) { Flags = value; }

        public static Cell2 Pool = null;

        public static int Position = 0;
        public static int Line = 0;
        public static int Depth = 0;
        public static int[] Buffer = null;
        public static int Base = 0;

        public static int Limit = 0;
        public static int Mark = 0;

        public static int Phase = 0;
        public static int Mask = 0;

        public static int Width = 0;
        public static int Height = 0;

        public static int Active = 1;

        public static int Stride = 0;
        public static int Cursor = 0;

        public static int Index = 0;
        public static int Level = 0;

        public static int Step = 0;
        public static int Scale = 0;

        public static int Rank = 0;
        public static int Tier = 0;

        public static int Slot = 0;
        public static int Window = 0;

        public static int Quota = 0;
        public static int Pending = 0;

        public static int Sequence = 0;
        public static int Sign = 0;

        public static int Anchor = -1;
        public static string Prefix = null;

        /// <summary>
        /// 16386 is LargeBlockSize plus 2.
        /// </summary>
        public static int Ceiling = 16386;
        /// <summary>
        /// 8192 * 4096 = 33554432, well inside the int range.
        /// </summary>
        public static int Floor = (8192 * 4096);

        public static int Reserve = 0;
        public static int Spare = 0;

        public static Tokenizer Context = null;

        public static int Total = 0;
        public static SymbolTable Config = null;

        public static int Extent = 0;
        public static int Dirty = 0;

        public static string[] Labels = null;
        public static int Visited = 0;

        public static int Epoch = 0;
        public static int Revision = 0;

        public static int Generation = 0;
        public static int Version = 0;
        public static string Header = null;
        public static string Footer = null;

        public static BankMode Mode = BankMode.Flat;

        public static bool Verbose = false;
        public static bool Trace = false;
        public static bool ShortNames = false;

        public static int GetExtent() { return Extent; }
        public static void SetExtent(int value) { Extent = value; }

        /// <summary>
        /// Reset leaves Context, Config, Line, Depth, Base, Mark, Phase, Mask, Width, Height,
        /// Index, Slot, Header, Footer and ShortNames as they were.
        /// </summary>
        public static void Reset()
        {
            SetFlags(0);

            Pool = null;

            Position = 0;
            Limit = 0;
            // A fresh buffer of LargeBlockSize ints replaces the old one, so nothing written
            // before survives.
            Buffer = new int[16384];

            // Room for 64 labels, all null until set.
            Labels = new string[64];
            Active = 1;
            Stride = 0;
            Cursor = 0;
            Level = 0;
            Step = 0;
            // Scale starts at 0 but Reset sets it to 1, so values before and after the first Reset
            // differ.
            Scale = 1;
            Rank = 0;
            Tier = 0;
            Window = 0;
            Quota = 0;
            Pending = 0;
            Sequence = 0;
            Sign = 0;

            // Anchor goes back to -1, the same value it is given at startup.
            Anchor = -1;

            Ceiling = 16386;
            Floor = (8192 * 4096);

            Reserve = 0;
            Spare = 0;
            Total = 0;
            Mode = BankMode.Flat;
            Verbose = false;

            // Prefix gets the table string, not null as at startup.
            Prefix = StringTable.GetString4();

            Trace = false;

            // Zeroing Extent also clears the count of lines printed by Logger.Print.
            SetExtent(0);
            Dirty = 0;
            Visited = 0;
            Epoch = 0;
            Revision = 0;
            Version = 0;
            Generation = 0;
        }
    }
}
