/*
 * EngineState holds the engine's shared static state: addresses, expansion values, counters,
 * flags, the current bank and the tokenizer context. Logger reads Context and ShortNames from here
 * and raises ErrorCount or NoteCount. Reset puts most fields back to start values between runs.
 */
using System;
using StringStore;

namespace App
{
    public static class EngineState
    {
        public const int SmallBlockSize = 8192;
        public const int LargeBlockSize = 16384;
        public const int MediumBlockSize = 4096;
        public static int Expansion = 0;

        public static int GetExpansion() { return Expansion; }
        public static void SetExpansion(int value) { Expansion = value; }

        /// <summary>
        /// This stays null at startup and after Reset until other code assigns a bank.
        /// </summary>
        public static Bank CurrentBank = null;

        public static int PreviousAddress = 0;
        public static int MemoryOffset = 0;
        public static int NextExpansion = 0;
        /// <summary>
        /// This is null until Reset gives it LargeBlockSize (16384) slots.
        /// </summary>
        public static int[] SavedExpansions = null;
        public static int Base = 0;

        public static int Address = 0;
        public static int StructOffset = 0;

        public static int Pass = 0;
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

        public static int StartAddress = -1;
        /// <summary>
        /// This is null until the first Reset fills it from the string table.
        /// </summary>
        public static string HexDigits = null;

        /// <summary>
        /// The startup value matches the one Reset restores.
        /// </summary>
        public static int StackPointer = 16386;
        /// <summary>
        /// 8192 * 4096 = 33,554,432, which is the same start value Reset restores.
        /// </summary>
        public static int LowestWritten = (8192 * 4096);

        public static int HighestWritten = 0;
        public static int AlignPadding = 0;

        /// <summary>
        /// Logger.Print and Logger.Note read FileName and LineNumber from Context without a null
        /// check. Print also reads IncludeDepth and the include stacks. Context has to be set
        /// before any message is logged, and Reset does not set it.
        /// </summary>
        public static Tokenizer Context = null;

        public static int CommandCount = 0;
        public static LabelRecordTable LabelRecords = null;

        public static int ErrorCount = 0;
        public static int NoteCount = 0;

        /// <summary>
        /// This is null until Reset creates a fresh array of 64 entries.
        /// </summary>
        public static string[] MacroArguments = null;
        public static int IfDepth = 0;

        public static int OuterIfDepth = 0;
        public static int TraceAddresses = 0;

        public static int WriteSymbolList = 0;
        public static int Version = 0;
        public static string SourceName = null;
        public static string OutputName = null;

        public static BankMode Mode = BankMode.Flat;

        public static bool Verbose = false;
        public static bool OverflowReported = false;
        /// <summary>
        /// When this is true, Logger.Print strips the directory from the file name. Logger.Note
        /// always prints the full name.
        /// </summary>
        public static bool ShortNames = false;

        public static int GetErrorCount() { return ErrorCount; }
        public static void SetErrorCount(int value) { ErrorCount = value; }

        /// <summary>
        /// Reset leaves Context, LabelRecords, MemoryOffset, NextExpansion, Base, StructOffset, Pass,
        /// Mask, Width, Height, Index, Slot, SourceName, OutputName and ShortNames as they were.
        /// </summary>
        public static void Reset()
        {
            SetExpansion(0);

            CurrentBank = null;

            PreviousAddress = 0;
            Address = 0;
            // A new array on each Reset drops every value saved in the previous run.
            SavedExpansions = new int[LargeBlockSize];

            // Room for 64 macro arguments, all null until set.
            MacroArguments = new string[64];
            // Active goes back to 1, its startup value, and is not zeroed like most of the
            // counters below.
            Active = 1;
            Stride = 0;
            Cursor = 0;
            Level = 0;
            Step = 0;
            // Scale becomes 1 here, though it starts at 0 before the first Reset.
            Scale = 1;
            Rank = 0;
            Tier = 0;
            Window = 0;
            Quota = 0;
            Pending = 0;
            Sequence = 0;
            Sign = 0;

            // StartAddress goes back to -1, the same value it is given at startup.
            StartAddress = -1;

            StackPointer = 16386;
            LowestWritten = (8192 * 4096);

            HighestWritten = 0;
            AlignPadding = 0;
            CommandCount = 0;
            // Mode goes back to Flat, the same as its startup value.
            Mode = BankMode.Flat;
            Verbose = false;

            // HexDigits gets the table string, not null as at startup.
            HexDigits = StringTable.GetString4();

            OverflowReported = false;

            // Zeroing ErrorCount also clears the count of lines printed by Logger.Print.
            SetErrorCount(0);
            NoteCount = 0;
            IfDepth = 0;
            OuterIfDepth = 0;
            TraceAddresses = 0;
            Version = 0;
            WriteSymbolList = 0;
        }
    }
}
