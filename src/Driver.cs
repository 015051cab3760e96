using System.Collections.Generic;
using System.Linq;

namespace App
{
    /// <summary>
    /// Two-pass driver with all state static. Pass 1 (RunFirstPass) fixes symbols and sizes. Pass
    /// 2 (RunSecondPass) stores bytes into Memory and writes the output files.
    /// </summary>
    class Driver
    {
        public const int BankSize = 16384;

        public static string GetVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static Tokenizer TokenReader;

        public static int ExpansionOffset;

        public static int MacroDepth;

        public static byte[] ExpansionBuffer;

        public static int[] SavedExpansionOffsets;

        public static List<ByteBuffer> Expansions;

        public static ByteBuffer Memory;

        public static InstructionEmitter Z80Output;

        public static InstructionEmitter Z80NOutput;

        public static InstructionEmitter Mos6502Output;

        public static void Initialize()
        {
            EntryStore.ResetStore();
            BankRegistry.Initialize();
            EngineState.Reset();
            FileCache.Initialize();

            TokenReader = new Tokenizer();
            // Context and TokenReader are the same object, and the code uses both names.
            EngineState.Context = TokenReader;
            Z80Output = new InstructionEncoder();
            Z80NOutput = new InstructionEncoder();
            Mos6502Output = new Mos6502Emitter();
            // ExpansionBuffer is scratch space for expansion text. SavedExpansionOffsets is indexed by
            // MacroDepth, so expansions nest at most 16383 deep.
            ExpansionBuffer = new byte[2097152];
            SavedExpansionOffsets = new int[16384];
            Expansions = new List<ByteBuffer>();

            TokenReader.Reset();
            ExpansionOffset = 0;
            MacroDepth = 0;
            // Flag value 0 belongs to code outside any macro, and each expansion takes the next
            // Depth.
            EngineState.NextExpansion = 1;
            EngineState.SavedExpansions[0] = 0;
            EngineState.Pending = 0;
            EngineState.Rank = 0;
            EngineState.Tier = 0;
            EngineState.Window = 0;
            // This is the base entry: leaving the outermost expansion returns ExpansionOffset to 0.
            SavedExpansionOffsets[0] = ExpansionOffset;
        }

        private static string labelFile;

        private static int labelLine;
        /// <summary>
        /// Every byte ends up here. Floor and Reserve track the lowest and highest addresses
        /// written, and WriteRawFile and the save routines size their output from them. Neither
        /// this method nor the Emit methods move Limit or Line; their callers do.
        /// </summary>
        static void StoreByte(int t, int u)
        {
            // With Active zero, the byte goes to Memory's current position, and t is used only for
            // the Floor and Reserve bounds.
            if (EngineState.Active == 0)
            {
                Memory.WriteByte(u);
            }
            else
            {
                // An address past Memory's length drops the byte and leaves the bounds unchanged.
                // The message prints once until Trace is cleared, which Main does before each
                // pass.
                if (t >= Memory.GetLength())
                {
                    if (!EngineState.OverflowReported)
                    {
                        Logger.Print(StringStore.StringTable.GetString430());
                    }
                    EngineState.OverflowReported = true;

                    return;
                }
                Memory.WriteByteAt(t, u);
            }
            if (t < EngineState.LowestWritten)
            {
                EngineState.LowestWritten = t;
            }
            if (t > EngineState.HighestWritten)
            {
                EngineState.HighestWritten = t;
            }
        }

        public static void CaptureLabel()
        {
            labelFile = EngineState.Context.FileName;
            labelLine = EngineState.Context.LineNumber;
        }

        /// <summary>
        /// Writes one record per statement. The first byte emitted after CaptureLabel logs the
        /// paged address with the captured line and file. Setting labelLine to -1 stops later bytes
        /// of the same statement from logging again.
        /// </summary>
        public static void FlushLabel()
        {
            if (!string.IsNullOrEmpty(labelFile) && labelLine != -1)
            {
                int current_pc = ConvertAddress(EngineState.MemoryOffset);
                EngineState.LabelRecords.AddRecord(current_pc, labelLine, labelFile);
                labelFile = StringStore.StringTable.GetString4();
                labelLine = -1;
            }
        }

        public static void EmitByte(int t)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, t);
        }

        public static void EmitByte(long t)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, (int)t);
        }

        /// <summary>
        /// Little-endian: 0x1234 stores 0x34 at Line and 0x12 at Line + 1. Neither counter moves
        /// here, so the caller adds 2.
        /// </summary>
        public static void EmitWord(int t)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, t & 255);
            StoreByte(EngineState.MemoryOffset + 1, (t >> 8) & 255);
        }

        public static void EmitWord(long t)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, (int)t & 255);
            StoreByte(EngineState.MemoryOffset + 1, (int)(t >> 8) & 255);
        }

        /// <summary>
        /// The device flags choose which emitters the default branch of both pass loops feeds, and
        /// how the reader scans. Flags that a case does not assign keep their values.
        /// </summary>
        public static void ParseDevice()
        {
            TokenKind t = TokenReader.NextToken();
            switch (t)
            {
                case TokenKind.DeviceActive:
                    EngineState.Active = 1;
                    return;
                case TokenKind.DeviceRank:
                    TokenReader.SetScanMode(ScanMode.Standard);
                    EngineState.Quota = 0;
                    EngineState.Slot = 0;
                    EngineState.Scale = 0;
                    EngineState.Rank = 1;
                    EngineState.Tier = 0;
                    EngineState.Window = 0;
                    return;
                case TokenKind.DeviceTier:
                    TokenReader.SetScanMode(ScanMode.Standard);
                    EngineState.Quota = 0;
                    EngineState.Slot = 0;
                    EngineState.Scale = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 1;
                    EngineState.Window = 0;
                    return;
                case TokenKind.DeviceScale:
                    TokenReader.SetScanMode(ScanMode.Standard);
                    EngineState.Quota = 0;
                    EngineState.Slot = 0;
                    EngineState.Scale = 1;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Window = 0;
                    return;
                case TokenKind.DeviceSlot:
                    TokenReader.SetScanMode(ScanMode.Extended);
                    EngineState.Quota = 0;
                    EngineState.Slot = 1;
                    EngineState.Scale = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Window = 0;
                    return;
                case TokenKind.DeviceWindow:
                    TokenReader.SetScanMode(ScanMode.Standard);
                    EngineState.Quota = 0;
                    EngineState.Slot = 0;
                    EngineState.Scale = 0;
                    EngineState.Window = 1;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    return;
                case TokenKind.DeviceQuota:
                    TokenReader.SetScanMode(ScanMode.Alternate);
                    EngineState.Quota = 1;
                    EngineState.Slot = 0;
                    EngineState.Scale = 0;
                    EngineState.Window = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    // Paged mode makes ConvertAddress translate the addresses used for label
                    // records and symbol entries.
                    EngineState.Mode = BankMode.Paged;
                    return;
                case TokenKind.DeviceSequence:
                case TokenKind.DeviceSign:
                    TokenReader.SetScanMode(ScanMode.Combined);
                    EngineState.Sequence = 1;
                    EngineState.Quota = 1;
                    EngineState.Sign = 1;
                    EngineState.Scale = 0;
                    EngineState.Window = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Mode = BankMode.Paged;
                    return;
                // Stride and Cursor choose the final output in Main. Cursor selects SaveSnapshotFile;
                // otherwise WriteRawFile runs, and it puts the start address first when Stride is
                // 1.
                case TokenKind.DeviceStride:
                    EngineState.Stride = 1;
                    EngineState.Cursor = 0;
                    return;
                case TokenKind.DeviceCursor:
                    EngineState.Cursor = 1;
                    EngineState.Stride = 0;
                    EngineState.Step = 0;
                    EngineState.Level = 0;
                    t = TokenReader.NextToken();
                    // An optional "= expr[:expr]" sets Anchor, and after the colon Ceiling. The
                    // save routines and loader bytes use these.
                    if (t == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                        if (TokenReader.Accept(':'))
                        {
                            EngineState.StackPointer = (int)(TokenReader.Evaluate(false));
                        }
                    }
                    else
                        TokenReader.UngetToken();
                    return;
                case TokenKind.DevicePending:
                    EngineState.Pending = 1;
                    return;
                case TokenKind.DeviceLevel:
                    EngineState.Level = 1;
                    EngineState.Step = 0;
                    t = TokenReader.NextToken();
                    if (t == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    return;
                case TokenKind.DeviceAnchor:
                    TokenReader.SetScanMode(ScanMode.Extended);
                    EngineState.Slot = 1;
                    EngineState.Quota = 0;
                    EngineState.Scale = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Window = 0;
                    t = TokenReader.NextToken();
                    if (t == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    return;
                // Step, Level and Slot each select one block of loader bytes. ParseSaveProgram
                // stores them, and so does Main when Anchor is not -1.
                case TokenKind.DeviceStep:
                    EngineState.Step = 1;
                    t = TokenReader.NextToken();
                    if (t == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    EngineState.Level = 0;
                    return;
                case TokenKind.DeviceNone:
                    return;
            }
        }

        /// <summary>
        /// Limit is the address the source sees, and Line is the index into Memory where bytes
        /// land. Position keeps the previous Limit.
        /// </summary>
        public static void SetOrigin()
        {
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            long t = EngineState.Context.Evaluate(false);
            // With no Pool, both counters take the value.
            if (EngineState.CurrentBank == null)
            {
                EngineState.Address = (int)t;
                EngineState.MemoryOffset = EngineState.Address;
                return;
            }
            if (t < EngineState.CurrentBank.Origin)
            {
                Logger.Print(StringStore.StringTable.GetString431());
                return;
            }
            EngineState.Address = (int)t;
            // Example: Group 0xC000, Address 0x14000 and an origin of 0xC010 give Line
            // 0x14010. A value below Group is refused, and the counters stay as they were.
            int offset = EngineState.Address - EngineState.CurrentBank.Origin;
            EngineState.MemoryOffset = EngineState.CurrentBank.MemoryOffset + offset;
        }

        public static void AlignOrigin()
        {
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            long t = EngineState.Context.Evaluate(false);
            // Power-of-two test: 256 & 255 is 0, so 256 passes, while 48 & 47 is 32, so 48 fails.
            if (t <= 0 || (t & (t - 1)) != 0)
            {
                Logger.Print(StringStore.StringTable.GetString432());
                return;
            }
            // Rounds up: Position 0x8003 with t = 256 gives 0x8100, and Spare grows by 253, which
            // Main reports as a total. Line is rounded on its own to its next multiple, so it may
            // move by a different amount.
            int im = (EngineState.PreviousAddress + (((int)t) - 1)) & ~(((int)t) - 1);
            EngineState.AlignPadding += (im - EngineState.PreviousAddress);
            int pc = (EngineState.MemoryOffset + (((int)t) - 1) & ~(((int)t) - 1));
            EngineState.Address = im;
            EngineState.MemoryOffset = pc;
        }

        /// <summary>
        /// A name alone selects an existing cell. "name, address, size" derives page and offset
        /// from the address. "name, page:offset, size" gives them directly.
        /// </summary>
        public static void ParseBank()
        {
            if (EngineState.Context.NextToken() != TokenKind.Identifier)
            {
                Logger.Print(StringStore.StringTable.GetString433());
                return;
            }
            string t = string.Copy(EngineState.Context.TokenText);
            int u = 0;
            int v = 0;
            if (EngineState.Context.Accept(',') == true)
            {
                u = (int)(EngineState.Context.Evaluate(false));
                if (EngineState.Context.Accept(':'))
                {
                    // A page above 2047 prints a warning, and assembly goes on with the low 11
                    // bits, so 2049 becomes 1.
                    if (u > 2047)
                    {
                        Logger.Print(StringStore.StringTable.GetString434());
                    }
                    u &= 2047;
                    v = (int)(EngineState.Context.Evaluate(false));
                }
                else
                {
                    // Example: 0xC000 gives tmp 0x8000, index 4, mapped to 0, offset 0. 0x6000
                    // gives index 1, mapped to 11. Indexes outside 0 to 15 are kept unmapped.
                    int tmp = u - 16384;
                    u = ((tmp / 8192) & 255);
                    v = tmp & 8191;
                    switch (u)
                    {
                        case 0:
                            u = 10;
                            break;
                        case 1:
                            u = 11;
                            break;
                        case 2:
                            u = 4;
                            break;
                        case 3:
                            u = 5;
                            break;
                        case 4:
                            u = 0;
                            break;
                        case 5:
                            u = 1;
                            break;
                        case 6:
                            u = 2;
                            break;
                        case 7:
                            u = 3;
                            break;
                        case 8:
                            u = 6;
                            break;
                        case 9:
                            u = 7;
                            break;
                        case 10:
                            u = 8;
                            break;
                        case 11:
                            u = 9;
                            break;
                        case 12:
                            u = 12;
                            break;
                        case 13:
                            u = 13;
                            break;
                        case 14:
                            u = 14;
                            break;
                        case 15:
                            u = 15;
                            break;
                    }
                }

                if (!EngineState.Context.Accept(','))
                {
                    Logger.Print(StringStore.StringTable.GetString435());
                    return;
                }
                int s = (int)(EngineState.Context.Evaluate(false));
                BankRegistry.CreateBank(t, u, v, s);
                return;
            }

            BankRegistry.SelectBank(t);
        }

        /// <summary>
        /// Only Limit moves, so labels take the new address while bytes keep landing at Line.
        /// </summary>
        public static void SetLocation()
        {
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Address = (int)(EngineState.Context.Evaluate(false));
        }

        /// <summary>
        /// Pushes the named source file. The pass loop reads it next and returns to this file at
        /// its EndOfFile. A file that does not load is reported, and assembly goes on.
        /// </summary>
        public static void IncludeSource()
        {
            EngineState.Context.NextToken();
            Package u = FileCache.LoadFile(EngineState.Context.TokenText);
            if (u != null)
            {
                EngineState.Context.PushSource(u.Key, u.Reader, u.Length(), 0, false);
            }
            else
                Logger.Print(StringStore.StringTable.GetString436() + EngineState.Context.TokenText + StringStore.StringTable.GetString437());
        }

        /// <summary>
        /// Handles "file"[, offset[, length]]. Pass 1 only advances the counters, and pass 2 reads
        /// and stores the bytes.
        /// </summary>
        public static void IncludeBinary()
        {
            string t;
            long u = 0;
            long v = -1;
            int w = 0;

            if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
            {
                t = EngineState.Context.TokenText;
            }
            else
            {
                EngineState.Context.UngetToken();
                Logger.Print(StringStore.StringTable.GetString438());
                return;
            }
            if (EngineState.Context.NextToken() == TokenKind.Comma)
            {
                u = EngineState.Context.Evaluate(false);
                if (u < 0)
                {
                    Logger.Print(StringStore.StringTable.GetString439());
                    return;
                }
                if (EngineState.Context.NextToken() == TokenKind.Comma)
                {
                    v = EngineState.Context.Evaluate(false);
                }
                else
                    EngineState.Context.UngetToken();
            }
            else
                EngineState.Context.UngetToken();

            string x = FileCache.ResolveFilePath(t);
            int y = (int)(FileCache.GetFileSize(x));

            // Example with a 1000-byte file: offset 200 alone gives 800 bytes, and offset 200 with
            // length 300 gives 300 bytes. Offset 200 with length 900 is refused.
            if (v != -1)
            {
                if (v + u <= y)
                {
                    y = (int)v;
                }
                else
                {
                    Logger.Print(StringStore.StringTable.GetString440() + t + StringStore.StringTable.GetString441());
                    return;
                }
            }
            else
            {
                if (u > 0)
                {
                    y -= (int)u;
                }
            }
            if (y < 0)
            {
                Logger.Print(StringStore.StringTable.GetString442() + t + StringStore.StringTable.GetString441());
                return;
            }
            // Pass 1 must advance by the same y that pass 2 emits, because labels after the
            // include depend on it.
            if (EngineState.Pass == 2)
            {
                byte[] iu_ = new byte[y];
                try
                {
                    using (System.IO.FileStream fs = System.IO.File.OpenRead(x))
                    {
                        fs.Seek(u, System.IO.SeekOrigin.Begin);
                        fs.Read(iu_, 0, y);
                    }
                }
                catch (System.Exception ec)
                {
                    Logger.Print(StringStore.StringTable.GetString442() + t + StringStore.StringTable.GetString443() + ec.Message);
                    return;
                }
                int length = iu_.Length;
                for (w = 0; w < length; w++)
                {
                    EmitByte(iu_[w]);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            else
            {
                EngineState.Address += y;
                EngineState.MemoryOffset += y;
            }
        }

        /// <summary>
        /// The first two bytes of the file are not emitted, so an n-byte file advances both
        /// counters by n - 2 in both passes.
        /// </summary>
        public static void IncludeProgram()
        {
            string t;
            int u = 0;

            if (EngineState.Context.NextToken() == TokenKind.StringLiteral) // если идет сплошной текст
            {
                t = EngineState.Context.TokenText; // имя файла
            }
            else
            {
                EngineState.Context.UngetToken();
                Logger.Print(StringStore.StringTable.GetString444());
                return;
            }

            t = FileCache.ResolveFilePath(t);
            int v = (int)(FileCache.GetFileSize(t));
            if (v == -1)
            {
                Logger.Print(StringStore.StringTable.GetString442() + t);
                return;
            }

            if (EngineState.Pass == 2)
            {
                byte[] iu_;
                try
                {
                    iu_ = System.IO.File.ReadAllBytes(t);
                }
                catch (System.Exception ec)
                {
                    Logger.Print(StringStore.StringTable.GetString445() + t + StringStore.StringTable.GetString443() + ec.Message);
                    return;
                }

                for (u = 2; u < v; u++)
                {
                    EmitByte(iu_[u]);

                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            else
            {
                EngineState.Address += (v - 2);
                EngineState.MemoryOffset += (v - 2);
            }
        }

        public static int PopSource()
        {
            object u;
            return EngineState.Context.PopFrame(out u);
        }

        /// <summary>
        /// Reads raw bytes from the reader's offset, skipping spaces, tabs and line breaks and one
        /// byte other than a hex digit that opens the text, such as a quote. It then gathers hex
        /// digits into Prefix until the first non-hex byte, taken only when it is the opening one,
        /// and moves the reader's Offset past what it read.
        /// </summary>
        public static void ReadHexText()
        {
            ByteBuffer u = EngineState.Context.Source;
            u.Position = EngineState.Context.Offset;
            EngineState.HexDigits = StringStore.StringTable.GetString4();
            int v = 0;

            while (!u.IsAtEnd())
            {
                v = u.ReadByte();
                if (v == 32 || v == 9 || v == 10 || v == 13)
                {
                    continue;
                }
                else
                {
                    if (v < 128 && Tokenizer.HexValues[v] != -1)
                    {
                        u.Position--;
                    }
                    break;
                }
            }

            if (u.IsAtEnd())
            {
                EngineState.Context.Offset = u.Position;
                return;
            }

            int w;
            do
            {
                w = u.ReadByte();
                // Bytes of 128 and above stop the scan before they can index HexValues.
                if (w >= 128 || Tokenizer.HexValues[w] == -1)
                {
                    if (w != v)
                    {
                        u.Position--;
                    }
                    break;
                }
                EngineState.HexDigits += ((char)w).ToString();
            } while (!u.IsAtEnd());
            EngineState.Context.Offset = u.Position;
        }

        /// <summary>
        /// Counts whole pairs only: 5 digits count as 2 bytes.
        /// </summary>
        public static int CountHexBytes()
        {
            ReadHexText();
            return (EngineState.HexDigits.Length / 2);
        }

        public static int EmitHexBytes()
        {
            int t = 0;

            ReadHexText();
            int u;
            u = EngineState.HexDigits.Length;
            t = 0;

            while (t != EngineState.HexDigits.Length)
            {
                int v = Tokenizer.HexValues[EngineState.HexDigits[t++]] << 4;
                // An odd final digit is dropped without being emitted, which keeps the count equal
                // to CountHexBytes.
                if (t == EngineState.HexDigits.Length)
                {
                    break;
                }
                v |= Tokenizer.HexValues[EngineState.HexDigits[t++]];

                EmitByte(v);
                EngineState.Address++;
                EngineState.MemoryOffset++;
            }

            return u / 2;
        }

        /// <summary>
        /// Pass 1 twin of EmitStringBytes. A string adds its length, and any other item adds one
        /// byte, so "AB",3,"C" counts 4. The list ends at a missing comma or when reading moves to
        /// another line. Expressions are evaluated only to consume them.
        /// </summary>
        public static int CountTextBytes()
        {
            int t = EngineState.Context.LineNumber;
            int u = 0;
            while (t == EngineState.Context.LineNumber)
            {
                if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
                {
                    u += EngineState.Context.TokenText.Length;
                    if (EngineState.Context.NextToken() != TokenKind.Comma)
                    {
                        EngineState.Context.UngetToken();
                        return u;
                    }
                }
                else
                {
                    EngineState.Context.UngetToken();
                    EngineState.Context.Evaluate(false);
                    u++;
                    if (t == EngineState.Context.LineNumber)
                    {
                        if (EngineState.Context.NextToken() != TokenKind.Comma)
                        {
                            EngineState.Context.UngetToken();
                            return u;
                        }
                    }
                }
            }
            return u;
        }

        /// <summary>
        /// Takes a count and an optional fill value. The fill defaults to 0, and only its low 8
        /// bits are stored: count 3 with fill 0x1FF stores three 0xFF bytes.
        /// </summary>
        public static int EmitRepeat()
        {
            int t, u;
            int v = 0;
            u = (int)(EngineState.Context.Evaluate(true));
            if (EngineState.Context.NextToken() == TokenKind.Comma)
            {
                v = (int)(EngineState.Context.Evaluate(false));
            }
            else
                EngineState.Context.UngetToken();

            if (EngineState.Pass == 2)
            {
                for (t = 0; t < u; t++)
                {
                    EmitByte(v & 255);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            return u;
        }

        /// <summary>
        /// Each string character becomes one byte taken from its character code.
        /// </summary>
        public static int EmitStringBytes()
        {
            int t = EngineState.Context.LineNumber;
            int u = 0;
            while (t == EngineState.Context.LineNumber)
            {
                if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
                {
                    string string_ = EngineState.Context.TokenText;
                    int strlen = string_.Length;
                    u += strlen;
                    int t_ = 0;
                    while (t_ != string_.Length)
                    {
                        EmitByte((int)string_[t_++]);
                        EngineState.Address++;
                        EngineState.MemoryOffset++;
                    }
                    if (EngineState.Context.NextToken() != TokenKind.Comma)
                    {
                        EngineState.Context.UngetToken();
                        return u;
                    }
                }
                else
                {
                    EngineState.Context.UngetToken();
                    int v = (int)(EngineState.Context.Evaluate(false));
                    u++;
                    EmitByte(v);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                    if (t == EngineState.Context.LineNumber)
                    {
                        if (EngineState.Context.NextToken() != TokenKind.Comma)
                        {
                            EngineState.Context.UngetToken();
                            return u;
                        }
                    }
                }
            }
            return u;
        }

        public static int EmitWords()
        {
            int t = EngineState.Context.LineNumber;
            int u = 0;
            while (t == EngineState.Context.LineNumber)
            {
                int v = (int)(EngineState.Context.Evaluate(false));
                u++;
                // The ushort cast keeps the low 16 bits, so -1 is stored as FF FF.
                EmitWord((ushort)v);
                EngineState.Address += 2;
                EngineState.MemoryOffset += 2;
                if (t == EngineState.Context.LineNumber)
                {
                    if (EngineState.Context.NextToken() == TokenKind.Comma)
                    {
                        // If the token after a comma is already on the next line, it is put back
                        // and the list ends there.
                        if (t != EngineState.Context.LineNumber)
                        {
                            EngineState.Context.UngetToken();
                            return u;
                        }
                    }
                    else
                    {
                        EngineState.Context.UngetToken();
                        return u;
                    }
                }
            }
            return u;
        }

        public static void CaptureMacroBody(Entry t)
        {
            TokenKind v;
            ByteBuffer u = EngineState.Context.Source;
            u.Position = EngineState.Context.Offset;
            u.SkipLineBreak();
            EngineState.Context.Offset = u.Position;
            EngineState.Context.LineNumber++;
            EngineState.Context.LinesProcessed++;
            // Value is the offset of the first byte after the MACRO line's break, and Owner is the
            // buffer those offsets index. ExpandMacro reads the body back from Owner between Value
            // and Size.
            t.Value = u.Position;
            t.Body = u;
            v = EngineState.Context.NextToken();
            // Tokens are read only to find ENDM. Nothing in the body is defined or assembled while
            // it is captured.
            while (v != TokenKind.EndOfFile)
            {
                u.Position = EngineState.Context.Offset;
                if (v == TokenKind.EndMacro)
                {
                    // Size is taken after the ENDM token has been read, so the stored body ends
                    // with ENDM itself. When an expansion is replayed, reaching that ENDM is what
                    // makes the pass loops pop the frame and restore MacroDepth, ExpansionOffset and
                    // the flags.
                    t.End = u.Position;
                    int w = (int)(t.End - t.Value);
                    byte[] x = new byte[w];
                    System.Array.Copy(u.Data, t.Value, x, 0L, w);
                    ByteBuffer.BytesToString(x);
                    return;
                }
                v = EngineState.Context.NextToken();
            }
            // Reaching the end of the source without ENDM reports the error and leaves Size unset.
            Logger.Print(StringStore.StringTable.GetString446());
        }

        /// <summary>
        /// Splits the rest of the line into Labels[0], Labels[1] and so on at commas. Spaces and
        /// tabs outside quotes are dropped, even inside an argument. Reading stops before a line
        /// break or ';', so the tokenizer reads that byte again.
        /// </summary>
        public static void ReadArgumentList()
        {
            ByteBuffer u = EngineState.Context.Source;
            u.Position = EngineState.Context.Offset;
            int v;
            int w = 0;
            int x;
            int y = w;
            System.Array.Clear(EngineState.MacroArguments);
            EngineState.MacroArguments[0] = StringStore.StringTable.GetString4();
            x = 0;

            while (!u.IsAtEnd())
            {
                v = u.ReadByte();
                if (v == 32 || v == 9)
                {
                    continue;
                }
                if (v == 10 || v == 13 || v == 59)
                {
                    u.Position--;
                    EngineState.Context.Offset = u.Position;
                    return;
                }
                if (v == 44)
                {
                    y++;
                    w++;
                    EngineState.MacroArguments[y] = StringStore.StringTable.GetString4();
                    x = 0;
                    continue;
                }
                // Single quotes protect commas and spaces, and the quotes themselves are removed.
                // Double quotes are kept as part of the argument text.
                if (v == 39)
                {
                    v = u.ReadByte();
                    while (v != 39)
                    {
                        EngineState.MacroArguments[y] += ((char)v).ToString();
                        v = u.ReadByte();
                        x++;
                        // The 4096 count is per argument and is reset at each comma. Passing it
                        // prints a warning, but reading goes on.
                        if (x == 4096)
                        {
                            Logger.Print(StringStore.StringTable.GetString447());
                        }
                    }
                    continue;
                }
                if (v == 34)
                {
                    EngineState.MacroArguments[y] += ((char)v).ToString();
                    x++;
                    if (x == 4096)
                    {
                        Logger.Print(StringStore.StringTable.GetString447());
                    }
                    v = u.ReadByte();
                    while (v != 34)
                    {
                        EngineState.MacroArguments[y] += ((char)v).ToString();
                        v = u.ReadByte();
                        x++;
                        if (x == 4096)
                        {
                            Logger.Print(StringStore.StringTable.GetString447());
                        }
                    }
                    EngineState.MacroArguments[y] += ((char)v).ToString();
                    x++;
                    if (x == 4096)
                    {
                        Logger.Print(StringStore.StringTable.GetString447());
                    }
                    continue;
                }
                EngineState.MacroArguments[y] += ((char)v).ToString();
                x++;
                if (x == 4096)
                {
                    Logger.Print(StringStore.StringTable.GetString447());
                }
            }
            // Running off the end of the source without a line break is reported.
            Logger.Print(StringStore.StringTable.GetString448());
        }

        /// <summary>
        /// Expands a macro by plain text substitution. The arguments on the calling line are read
        /// first, and the result is pushed as a new source that the pass loop reads next.
        /// </summary>
        public static void ExpandMacro(Entry t)
        {
            int u, v;
            int w = v = ExpansionOffset;
            // Each expansion saves the current flag value in Buffer and the ExpansionBuffer offset in
            // SavedExpansionOffsets at its new depth. The ENDM case in both pass loops restores them on the
            // way out. SetFlags receives a different Depth value for each expansion.
            MacroDepth++;
            EngineState.SavedExpansions[MacroDepth] = EngineState.NextExpansion;
            SavedExpansionOffsets[MacroDepth] = ExpansionOffset;
            EngineState.SetExpansion(EngineState.NextExpansion++);

            ReadArgumentList();
            int x, y, z, aa;

            ByteBuffer u_ = t.Body;
            u_.Position = (int)(t.Value);
            u = (int)(t.End);
            z = y = w;
            string ac = StringStore.StringTable.GetString4();
            while (u_.Position != u)
            {
                x = u_.ReadByte();
                // A backslash followed by 0 to 9 or A to F, in either case, inserts argument 0 to
                // 15. Any other character after a backslash inserts argument 0, and that character
                // is dropped.
                if (x == 92)
                {
                    x = u_.ReadByte();
                    aa = 0;
                    switch (x)
                    {
                        case 48:
                            aa = 0;
                            break;
                        case 49:
                            aa = 1;
                            break;
                        case 50:
                            aa = 2;
                            break;
                        case 51:
                            aa = 3;
                            break;
                        case 52:
                            aa = 4;
                            break;
                        case 53:
                            aa = 5;
                            break;
                        case 54:
                            aa = 6;
                            break;
                        case 55:
                            aa = 7;
                            break;
                        case 56:
                            aa = 8;
                            break;
                        case 57:
                            aa = 9;
                            break;
                        case 65:
                        case 97:
                            aa = 10;
                            break;
                        case 66:
                        case 98:
                            aa = 11;
                            break;
                        case 67:
                        case 99:
                            aa = 12;
                            break;
                        case 68:
                        case 100:
                            aa = 13;
                            break;
                        case 69:
                        case 101:
                            aa = 14;
                            break;
                        case 70:
                        case 102:
                            aa = 15;
                            break;
                        case 58:
                            break;
                        case 59:
                            break;
                        case 60:
                            break;
                        case 61:
                            break;
                        case 62:
                            break;
                        case 63:
                            break;
                        case 64:
                            break;
                    }
                    // An argument slot that was never filled is reported with the macro name, and
                    // nothing is inserted for it.
                    if (EngineState.MacroArguments[aa] == null)
                    {
                        Logger.Print(StringStore.StringTable.GetString449() + t.Name);
                    }
                    else
                    {
                        for (int ab = 0; ab < EngineState.MacroArguments[aa].Length; ab++)
                        {
                            ExpansionBuffer[y++] = (byte)(EngineState.MacroArguments[aa][ab]);
                            ac += EngineState.MacroArguments[aa][ab].ToString();
                            v++;
                        }
                    }
                }
                else
                {
                    ExpansionBuffer[y++] = (byte)x;
                    ac += ((char)x).ToString();
                    v++;
                }
            }

            // The text is copied out of ExpansionBuffer with the platform line break appended, so the
            // last body line is terminated. The copy keeps the pushed source apart from later
            // writes to ExpansionBuffer. For example, 40 bytes of expansion with a two-character line
            // break give a 42-byte buffer.
            int nn = y - z;
            nn += System.Environment.NewLine.Length;
            byte[] newMem = new byte[nn];
            System.Array.Copy(ExpansionBuffer, z, newMem, 0, nn);
            if (System.Environment.NewLine.Length == 1)
            {
                newMem[nn - 1] = (byte)(System.Environment.NewLine[0]);
            }
            else
            {
                newMem[nn - 2] = (byte)(System.Environment.NewLine[0]);
                newMem[nn - 1] = (byte)(System.Environment.NewLine[1]);
            }
            ByteBuffer memb = new ByteBuffer(newMem);
            // Expansions holds every expansion buffer for the rest of the run.
            Expansions.Add(memb);

            string name = StringStore.StringTable.GetString450() + t.Name + StringStore.StringTable.GetString441();
            // ExpansionOffset moves past this expansion's text, so a nested expansion writes its text
            // behind it.
            ExpansionOffset = v;

            EngineState.Context.PushSource(name, memb, memb.GetLength(), 0, false);
        }

        /// <summary>
        /// Translates an address only in Paged mode. Each 16K range maps to a page, the page is
        /// doubled, and 1 is added for the upper 8K half. Examples: 0x8000 gives page 2, then 4,
        /// lower half, so 0x8000. 0x6000 gives page 5, then 10, upper half 11, so 0x16000. 0x12000
        /// gives page 1, then 3, so 0x6000.
        /// </summary>
        public static int ConvertAddress(int t)
        {
            int u = t;
            if (EngineState.Mode == BankMode.Paged)
            {
                int v = 0;
                int w = t & 16383;
                if (t >= 16384 && t < 32768)
                {
                    v = 5;
                }
                else if (t >= 32768 && t < 49152)
                {
                    v = 2;
                }
                else if (t >= 49152 && t < 65536)
                {
                    v = 0;
                }
                else if (t >= 65536 && t < 81920)
                {
                    v = 1;
                }
                else if (t >= 81920 && t < 98304)
                {
                    v = 3;
                }
                else if (t >= 98304 && t < 114688)
                {
                    v = 4;
                }
                else
                {
                    // Addresses from 0x1C000 upward use (t - 16384) / 16384, so 0x1C000 gives page
                    // 6. Addresses below 0x4000 give page 0.
                    v = System.Math.Max(0, (t - 16384) / 16384);
                }
                v <<= 1;
                if ((w & 8192) != 0)
                {
                    v++;
                }
                w &= 8191;
                u = v * 8192 + w;
            }
            return u;
        }

        /// <summary>
        /// Pass 1 handler for an identifier at the start of a statement.
        /// </summary>
        public static void DefineLabel()
        {
            Entry t;
            TokenKind u;
            string v = EngineState.Context.TokenText;
            string w = v;
            bool x = false;
            // '@', '.' and '!' are allowed only as the first character of a name. Anywhere else
            // they are an error.
            for (int t_ = 1; t_ < w.Length; t_++)
            {
                if (w[t_] == '@' || w[t_] == '.' || w[t_] == '!')
                {
                    x = true;
                    break;
                }
            }
            if (x)
            {
                Logger.Print(string.Format(StringStore.StringTable.GetString451(), v, EngineState.Context.LineNumber, EngineState.Context.FileName));
                return;
            }
            string y = v;
            bool z = false;
            // The next token is peeked and restored, so the kind of definition is known before
            // AddEntry.
            Token backup = EngineState.Context.SaveToken();
            TokenKind next = EngineState.Context.NextToken();
            EngineState.Context.RestoreToken(backup);
            if (next == TokenKind.Equ || next == TokenKind.Assign || next == TokenKind.Set ||
                next == TokenKind.ReserveByte || next == TokenKind.ReserveWord || next == TokenKind.Macro)
            {
                z = true;
            }
            t = EntryStore.AddEntry(v, 0L, EntryKind.None, z);
            // When AddEntry returns null, LastCreated decides what happens. A macro is expanded
            // here, so its size counts in pass 1. A variable may be reassigned with SET. Anything
            // else is reported.
            if (t == null)
            {
                if (EntryStore.LastCreated == null)
                {
                    return;
                }
                if ((EntryStore.LastCreated.Kind & EntryKind.Variable) == 0)
                {
                    if ((EntryStore.LastCreated.Kind & EntryKind.Macro) != 0)
                    {
                        ExpandMacro(EntryStore.LastCreated);
                        return;
                    }
                    Logger.Print(string.Format(StringStore.StringTable.GetString452(), EntryStore.LastCreated.Name, EntryStore.LastCreated.LineNumber, EntryStore.LastCreated.FileName));
                    return;
                }
                u = EngineState.Context.NextToken();

                if (u == TokenKind.Set)
                {
                    EntryStore.LastCreated.Value = EngineState.Context.Evaluate(false);
                    return;
                }

                Logger.Print(EntryStore.LastCreated.Name);
                return;
            }
            t.LineNumber = EngineState.Context.LineNumber;
            t.FileName = EngineState.Context.FileName;
            u = EngineState.Context.NextToken();
            // The colon after a label is optional.
            if (u == TokenKind.Colon)
            {
                u = EngineState.Context.NextToken();
            }
            if (u == TokenKind.Equ || u == TokenKind.Assign)
            {
                // Only a leading '@', '.' or '!' reaches here, because the loop above rejects them
                // elsewhere. The name is reported but still defined as a constant.
                if (y.Contains('@') || y.Contains('.') || y.Contains('!'))
                {
                    Logger.Print(string.Format(StringStore.StringTable.GetString453(), y, EntryStore.LastCreated.LineNumber, EntryStore.LastCreated.FileName));
                }
                t.Value = EngineState.Context.Evaluate(true);
                t.Kind |= EntryKind.Constant;
                return;
            }
            if (u == TokenKind.Set)
            {
                t.Value = EngineState.Context.Evaluate(true);
                t.Kind |= EntryKind.Variable;
                return;
            }
            // Struct fields take the current Mark. With Mark 4, a byte reserve of 3 gives 4 and
            // moves Mark to 7. A word reserve of 3 would move Mark to 10.
            if (u == TokenKind.ReserveByte)
            {
                t.Value = EngineState.StructOffset;
                t.Kind |= EntryKind.Field;
                EngineState.StructOffset += (int)(EngineState.Context.Evaluate(true));
                return;
            }
            if (u == TokenKind.ReserveWord)
            {
                t.Value = EngineState.StructOffset;
                t.Kind |= EntryKind.Field;
                EngineState.StructOffset += (int)(EngineState.Context.Evaluate(true) << 1);
                return;
            }
            if (u == TokenKind.Macro)
            {
                t.Kind |= EntryKind.Macro;
                CaptureMacroBody(t);
                return;
            }
            // Plain label: the token is put back so the rest of the line is assembled. Value holds
            // the logical address, and Status holds the paged one.
            EngineState.Context.UngetToken();
            t.Value = EngineState.Address;
            t.PagedAddress = ConvertAddress(EngineState.MemoryOffset);
            t.Kind |= EntryKind.Address;
        }

        /// <summary>
        /// Pass 2 handler for an identifier. The symbols already exist from pass 1.
        /// </summary>
        public static void ParseLabelReference()
        {
            Entry t;
            TokenKind u;
            ByteBuffer u_ = EngineState.Context.Source;
            t = EntryStore.FindEntry(EngineState.Context.TokenText);
            if (t != null)
            {
                t.Kind |= EntryKind.Referenced;
                if ((t.Kind & EntryKind.Macro) != 0)
                {
                    int w = EngineState.Context.Offset;
                    u_.Position = EngineState.Context.Offset;
                    u = EngineState.Context.NextToken();
                    if (u == TokenKind.Colon)
                    {
                        u = EngineState.Context.NextToken();
                    }
                    // At the definition site the body is skipped up to ENDM, so a macro is
                    // assembled only where it is used.
                    if (u == TokenKind.Macro)
                    {
                        while (u != TokenKind.EndMacro)
                        {
                            u = EngineState.Context.NextToken();
                        }
                        return;
                    }
                    // The reader is rewound to just after the name, so ExpandMacro reads the
                    // arguments.
                    EngineState.Context.Offset = w;
                    u_.Position = w;
                    ExpandMacro(t);
                    return;
                }
                // Names starting with '@', '!' or '.' never change the scope. Other names do when
                // they are addresses.
                if (EngineState.Context.TokenText[0] != '@' && EngineState.Context.TokenText[0] != '!' && EngineState.Context.TokenText[0] != '.')
                {
                    if ((t.Kind & EntryKind.Address) != 0)
                    {
                        EntryStore.Prefix = string.Copy(t.Name);
                    }
                }
                u = EngineState.Context.NextToken();
                if (u == TokenKind.Colon)
                {
                    u = EngineState.Context.NextToken();
                }
                // SET is evaluated again in pass 2, so the variable follows source order. Other
                // definitions were fixed in pass 1, and their lines are skipped.
                if (u == TokenKind.Set)
                {
                    t.Value = EngineState.Context.Evaluate(false);
                    t.Kind |= EntryKind.Variable;
                    return;
                }
                if (u == TokenKind.Assign || u == TokenKind.Equ || u == TokenKind.ReserveByte || u == TokenKind.ReserveWord || u == TokenKind.ReserveBlock)
                {
                    EngineState.Context.SkipToEndOfLine();
                    return;
                }
                EngineState.Context.UngetToken();
            }
        }

        /// <summary>
        /// A struct starts at Mark 0 or at a given start. The expression is read only if it is on
        /// the same line as the keyword, which is checked by peeking.
        /// </summary>
        public static void StartStruct()
        {
            EngineState.StructOffset = 0;
            int t = EngineState.Context.LineNumber;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            if (t == EngineState.Context.LineNumber)
            {
                EngineState.StructOffset = (int)(EngineState.Context.Evaluate(false));
            }
        }

        /// <summary>
        /// Handles FOR name = start TO end [STEP step]. The entry holds start in Value, end in Size
        /// and step in Limit, each truncated to 32 bits. PushFrame marks the point NEXT returns to.
        /// </summary>
        public static void ParseFor()
        {
            int t = EngineState.Context.LineNumber;
            TokenReader.NextToken();
            string u = TokenReader.ReadName();
            EntryStore.FindEntry(u);
            if (TokenReader.NextToken() != TokenKind.Assign)
            {
                Logger.Print(StringStore.StringTable.GetString454() + t.ToString());
                return;
            }
            long v = (int)(EngineState.Context.Evaluate(true));
            if (TokenReader.NextToken() != TokenKind.To)
            {
                Logger.Print(StringStore.StringTable.GetString455() + t.ToString());
                return;
            }
            long w = (int)(EngineState.Context.Evaluate(true));
            long x = 1;
            // Without STEP, the token just read is put back by rewinding Offset, and the step
            // stays 1.
            if (TokenReader.NextToken() != TokenKind.Step)
            {
                TokenReader.Offset = TokenReader.TokenStart;
            }
            else
            {
                x = (int)(EngineState.Context.Evaluate(true));
                TokenReader.Offset = TokenReader.TokenStart;
                TokenReader.NextLine();
            }

            Entry y = EntryStore.AddEntry(u, (int)v, EntryKind.Loop | EntryKind.Referenced, true);
            if (y == null)
            {
                Logger.Print(StringStore.StringTable.GetString456() + u + StringStore.StringTable.GetString457() + t.ToString());
                return;
            }
            y.End = w;
            y.Step = x;

            TokenReader.PushFrame(y);
        }

        /// <summary>
        /// PopFrame can move the reader, so the position after NEXT is saved first and put back
        /// when the loop ends.
        /// </summary>
        public static void ParseNext()
        {
            object u;
            ByteBuffer u_ = TokenReader.Source;
            int u__ = TokenReader.LineNumber;
            int u___ = TokenReader.Offset;
            string bkp_hw = TokenReader.FileName;
            int u_u_ = TokenReader.Column;
            // A NEXT without a FOR frame, or with a frame that holds no entry, is reported with
            // the line number.
            if (TokenReader.PopFrame(out u) < -1 || u == null)
            {
                Logger.Print(StringStore.StringTable.GetString458() + EngineState.Context.LineNumber.ToString());
                return;
            }

            Entry t = (Entry)u;

            // The end test happens only here, so the body always runs once: FOR i = 5 TO 1 runs
            // once with i = 5. With 1 TO 3, the body sees 1, 2 and 3, and the loop ends when i
            // would become 4. With STEP -1, 3 TO 1 sees 3, 2 and 1.
            long new_adr = t.Value + t.Step;
            bool broke = false;
            if (t.Step < 0)
            {
                if (new_adr < t.End)
                {
                    broke = true;
                }
            }
            else
                if (new_adr > t.End)
                broke = true;

            t.Value = new_adr;
            if (broke)
            {
                TokenReader.Source = u_;
                TokenReader.LineNumber = u__;
                TokenReader.Offset = u___;
                TokenReader.FileName = bkp_hw;
                TokenReader.Column = u_u_;

                // The loop variable is removed on exit, so a later FOR can use the same name.
                EntryStore.RemoveEntry(t.Name);
            }
            else
                TokenReader.PushFrame(t);
        }

        /// <summary>
        /// Writes strings and expression values to the console on one line, skipping commas. Both
        /// pass loops call it, so the output appears once per pass.
        /// </summary>
        public static void ParsePrint()
        {
            TokenKind t;
            int u = EngineState.Context.LineNumber;
            t = EngineState.Context.NextToken();
            while (u == EngineState.Context.LineNumber)
            {
                if (t == TokenKind.StringLiteral)
                {
                    System.Console.Write(EngineState.Context.TokenText);
                }
                else if (t != TokenKind.Comma)
                {
                    EngineState.Context.UngetToken();
                    int w = EngineState.Context.Offset;
                    System.Console.Write(EngineState.Context.Evaluate(false));
                    // Evaluate puts back an item that is no expression; it is passed over.
                    if (EngineState.Context.Offset == w)
                    {
                        EngineState.Context.NextToken();
                    }
                }
                t = EngineState.Context.NextToken();
            }

            EngineState.Context.UngetToken();
            {
                System.Console.WriteLine();
            }
        }

        /// <summary>
        /// Prints only in pass 2; pass 1 just consumes the tokens. A comma at the end of a line
        /// continues the list on the next line.
        /// </summary>
        public static void ParseDisplay()
        {
            TokenKind t;
            int u = EngineState.Context.LineNumber;
            long v;

            if (EngineState.Pass == 1)
            {
                t = EngineState.Context.NextToken();
                bool isDD = false;
                while (u == EngineState.Context.LineNumber || isDD)
                {
                    if (t == TokenKind.Comma)
                    {
                        isDD = true;
                    }
                    else
                    {
                        isDD = false;
                    }
                    t = EngineState.Context.NextToken();
                }

                EngineState.Context.UngetToken();
                return;
            }

            t = EngineState.Context.NextToken();
            bool isNL = false;
            while (u == EngineState.Context.LineNumber || isNL)
            {
                if (t == TokenKind.StringLiteral)
                {
                    isNL = false;
                    System.Console.Write(EngineState.Context.TokenText);
                }
                else if (t == TokenKind.Comma)
                {
                    isNL = true;
                }
                else
                {
                    isNL = false;
                    EngineState.Context.UngetToken();
                    int w = EngineState.Context.Offset;
                    v = EngineState.Context.Evaluate(false);
                    System.Console.Write(v);
                    if (EngineState.Context.Offset == w)
                    {
                        EngineState.Context.NextToken();
                    }
                }
                t = EngineState.Context.NextToken();
            }
            EngineState.Context.UngetToken();
            {
                System.Console.WriteLine();
            }
        }

        /// <summary>
        /// Skips a branch that is not taken. With t true, an ELSE at this level starts assembling
        /// the else part. Nested conditionals are skipped with t false, so their ELSEs are ignored.
        /// Each ENDIF reached here takes back one Visited increment.
        /// </summary>
        public static TokenKind SkipBlock(bool t)
        {
            TokenKind u;
            int v = EngineState.Context.LineNumber;
            while (true)
            {
                u = EngineState.Context.NextToken();
                if (u == TokenKind.Else && t == true)
                {
                    u = RunCurrentPass();
                    if (u != TokenKind.EndIf)
                        Logger.Print(StringStore.StringTable.GetString459() + v.ToString());
                    return u;
                }
                if (u == TokenKind.EndOfFile)
                {
                    Logger.Print(StringStore.StringTable.GetString460() + v.ToString());
                    return u;
                }
                if (u == TokenKind.EndIf)
                {
                    EngineState.IfDepth--;
                    return u;
                }
                if (u == TokenKind.IfDef || u == TokenKind.IfNotDef || u == TokenKind.If)
                {
                    EngineState.IfDepth++;
                    u = SkipBlock(false);
                    if (u != TokenKind.EndIf)
                        Logger.Print(StringStore.StringTable.GetString459() + v.ToString());
                }
            }
        }

        public static void ParseConditional(ConditionalKind t)
        {
            bool u = false;

            bool v;
            if ((int)(t) < 2) // op == ( 0 || 1 )
            {
                if ((int)(EngineState.Context.EvaluateDefined()) == 0)
                {
                    v = false;
                }
                else
                {
                    v = true;
                }
            }
            else
            {
                if (EngineState.Context.EvaluateCondition() == 0)
                {
                    v = false;
                }
                else
                {
                    v = true;
                }
            }

            // This test relies on Defined having the value 0. Defined and Expression skip on
            // false, and NotDefined skips on true.
            if ((int)(t) == 0 || t == ConditionalKind.Expression)
            {
                if (v == false)
                {
                    u = true;
                }
            }
            else if (t == ConditionalKind.NotDefined)
            {
                if (v)
                {
                    u = true;
                }
            }

            // Epoch keeps the depth outside this IF. The increment is taken back by the matching
            // ENDIF, either in ParseEndIf or in SkipBlock.
            EngineState.OuterIfDepth = EngineState.IfDepth;
            EngineState.IfDepth++;

            if (u)
            {
                SkipBlock(true);
                return;
            }
            // For the taken branch, the pass loop returns at ELSE, after SkipElse has
            // skipped the else part, or at ENDIF.
            RunCurrentPass();
        }

        /// <summary>
        /// An ENDIF with no open conditional drives Visited below zero, which is reported.
        /// </summary>
        public static void ParseEndIf()
        {
            EngineState.IfDepth--;
            if (EngineState.IfDepth < 0)
            {
                Logger.Print(StringStore.StringTable.GetString461());
            }
        }

        public static void SkipElse()
        {
            SkipBlock(false);
        }

        /// <summary>
        /// Takes "file", a start and a second value. Pass 1 checks only the token kinds, and pass 2
        /// writes from Memory without checking them.
        /// </summary>
        public static void ParseSave()
        {
            string t;
            TokenKind u = EngineState.Context.NextToken();
            t = string.Copy(EngineState.Context.TokenText);

            TokenKind v = EngineState.Context.NextToken();
            int w = (int)(EngineState.Context.Evaluate(false));

            TokenKind x = EngineState.Context.NextToken();
            int y = (int)(EngineState.Context.Evaluate(false));

            if (EngineState.Pass == 2)
            {
                FileCache.WriteSegment(t, Memory, w, y);
                return;
            }
            else if (u == TokenKind.StringLiteral && v == TokenKind.Comma && x == TokenKind.Comma)
            {
                return;
            }

            Logger.Print(StringStore.StringTable.GetString462());
        }

        public static void SaveNextFile(string t)
        {
            // No file is written when GetExtent is nonzero, which is the same test Main uses to
            // stop.
            if (EngineState.GetErrorCount() > 0)
            {
                return;
            }

            NextFile u = new NextFile();

            // Example: Reserve 0xFFFF gives (65535 + 16483) >> 14 = 5, and 0x1FFFF gives 9. Any
            // result below 5 becomes 7, and 48 or more sets ModeByte.
            int v = (EngineState.HighestWritten + 16483) >> 14;
            if (v < 5)
            {
                v = 7;
            }

            u.ModeByte = 0;
            int w = v;
            if (v >= 48)
            {
                u.ModeByte = 1;
            }

            u.BankCount = (byte)(w);
            u.StackPointer = (ushort)(EngineState.StackPointer);
            u.ProgramCounter = (ushort)(EngineState.StartAddress);

            int x;

            for (int y = 0; y < w; y++)
            {
                u.Reserved[y] = 255;
            }
            // With 9 banks, 147456 bytes are written, starting at Memory offset 16384.
            x = w * 16384;
            u.WriteFile(t, Memory.Data, 16384, x);
        }

        /// <summary>
        /// Takes "file", an anchor and an optional ceiling; an omitted ceiling keeps the current
        /// Ceiling. Pass 1 checks the name and comma, and pass 2 stores both values and writes.
        /// </summary>
        public static void ParseSaveImage()
        {
            string t;
            TokenKind u = EngineState.Context.NextToken();
            t = string.Copy(EngineState.Context.TokenText);

            TokenKind v = EngineState.Context.NextToken();
            int w = (int)(EngineState.Context.Evaluate(false));

            TokenKind y = EngineState.Context.NextToken();
            int x = EngineState.StackPointer;
            if (y != TokenKind.Comma)
            {
                EngineState.Context.UngetToken();
            }
            else
            {
                x = (int)(EngineState.Context.Evaluate(false));
            }

            if (EngineState.Pass == 2)
            {
                EngineState.StartAddress = w;
                EngineState.StackPointer = x;
                SaveNextFile(t);
                return;
            }
            else if (u == TokenKind.StringLiteral && v == TokenKind.Comma)
            {
                return;
            }

            Logger.Print(StringStore.StringTable.GetString463());
        }

        public static void ParseSaveSnapshot()
        {
            string t;
            TokenKind u = TokenReader.NextToken();
            t = TokenReader.TokenText;

            TokenKind v = TokenReader.NextToken();
            // The comma is required in both passes here.
            if (v != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString464());
                return;
            }
            long w = TokenReader.Evaluate(false);

            TokenKind y = TokenReader.NextToken();
            int x = EngineState.StackPointer;
            if (y != TokenKind.Comma)
            {
                TokenReader.UngetToken();
            }
            else
            {
                x = (int)(TokenReader.Evaluate(false));
            }

            if (EngineState.Pass == 2)
            {
                EngineState.StartAddress = (int)(w);
                EngineState.StackPointer = x;
                SaveSnapshotFile(t);
                return;
            }
            if (u != TokenKind.StringLiteral)
            {
                Logger.Print(StringStore.StringTable.GetString465());
                return;
            }
            if (v != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString466());
                return;
            }
        }

        public static void SaveSnapshotFile(string t)
        {
            // w is the 16K bank of the highest written address: 0xFFFF gives 3 and 0x23FFF gives
            // 8. Above 8, nothing is written. Up to 3, 48K are copied from offset 16384. From 4 to
            // 8, HasExtension is set and 128K are copied from the same start.
            int w = EngineState.HighestWritten >> 14;
            if (w <= 8)
            {
                SnapshotFile z = new SnapshotFile();
                // Anchor is truncated to 16 bits.
                z.ProgramCounter = (ushort)EngineState.StartAddress;
                z.Tail2 = 2;
                if (w <= 3)
                {
                    for (int x = 0; x < 49152; x++)
                    {
                        z.Buffer[x] = Memory.Data[16384 + x];
                    }
                }
                else
                {
                    z.HasExtension = true;
                    for (int x = 0; x < 131072; x++)
                    {
                        z.Buffer[x] = Memory.Data[16384 + x];
                    }
                }
                z.Save(t);
                return;
            }
            Logger.Print(StringStore.StringTable.GetString467());
        }

        /// <summary>
        /// Footer is replaced, so Main's final output after pass 2 also goes to this name. Pass 1
        /// only parses.
        /// </summary>
        public static void ParseSaveProgram()
        {
            if (TokenReader.NextToken() != TokenKind.StringLiteral)
            {
                Logger.Print(StringStore.StringTable.GetString468());
                return;
            }
            EngineState.OutputName = TokenReader.TokenText;
            if (TokenReader.NextToken() != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString469());
                return;
            }
            EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
            if (EngineState.Pass == 1)
            {
                return;
            }
            if (EngineState.Step != 0)
            {
                StoreByte(4097, 12);
                StoreByte(4098, 16);
                StoreByte(4099, 10);
                StoreByte(4100, 0);
                StoreByte(4101, 158);
                StoreByte(4102, 32);
                // Anchor is written as decimal text, so 32768 stores five bytes: '3', '2', '7',
                // '6', '8'.
                string gameName = EngineState.StartAddress.ToString();
                int gameNameLen = gameName.Length;
                for (int t = 0; t < gameNameLen; t++)
                {
                    StoreByte(4103 + t, (int)gameName[t]);
                }
            }
            if (EngineState.Level != 0)
            {
                StoreByte(2049, 12);
                StoreByte(2050, 8);
                StoreByte(2051, 214);
                StoreByte(2052, 7);
                StoreByte(2053, 158);
                StoreByte(2054, 32);
                string gameName = EngineState.StartAddress.ToString();
                int gameNameLen = gameName.Length;
                for (int t = 0; t < gameNameLen; t++)
                {
                    StoreByte(2055 + t, (int)gameName[t]);
                }
            }
            if (EngineState.Slot != 0)
            {
                StoreByte(8193, 10);
                StoreByte(8194, 32);
                StoreByte(8195, 10);
                StoreByte(8196, 0);
                StoreByte(8197, 254);
                StoreByte(8198, 2);
                StoreByte(8199, 32);
                StoreByte(8200, 48);
                StoreByte(8201, 0);
                StoreByte(8202, 0);
                StoreByte(8203, 0);
                StoreByte(8204, 20);
                StoreByte(8205, 0);
                StoreByte(8206, 158);
                StoreByte(8207, 32);

                string gameName = EngineState.StartAddress.ToString();
                int gameNameLen = gameName.Length;
                int xx = 8208;
                for (int t = 0; t < gameNameLen; t++)
                {
                    StoreByte(xx++, (int)gameName[t]);
                }
                // After the digits, xx is the address just past them. It is stored little-endian
                // at 8202 and 8203, followed by two zero bytes. With five digits xx is 8213
                // (0x2015), which stores 0x15 and 0x20.
                StoreByte(8202, (xx & 255));
                StoreByte(8203, ((xx >> 8) & 255));
                StoreByte(xx++, 0);
                StoreByte(xx++, 0);
            }
            // The loader bytes went through StoreByte, so Floor and Reserve include them. Stride 1
            // puts the start address before the data.
            EngineState.Stride = 1;
            WriteRawFile(EngineState.OutputName);
        }

        /// <summary>
        /// Writes Floor to Reserve inclusive. Floor 0x8000 and Reserve 0x80FF give 256 bytes,
        /// preceded by 00 80 when Stride is 1. The prefix keeps only the low 16 bits of Floor.
        /// </summary>
        public static void WriteRawFile(string t)
        {
            int u = System.Math.Max(0, EngineState.HighestWritten - EngineState.LowestWritten + 1);
            ushort v = (ushort)EngineState.LowestWritten;
            int w = u;
            if (EngineState.Stride == 1)
            {
                w += 2;
            }
            byte[] x = new byte[w];
            int y = 0;
            if (EngineState.Stride == 1)
            {
                x[y++] = (byte)(v & 255);
                x[y++] = (byte)((v >> 8) & 255);
            }
            int z = EngineState.LowestWritten;
            for (int aa = 0; aa < u; aa++)
            {
                x[y++] = Memory.Data[z + aa];
            }
            try
            {
                System.IO.File.WriteAllBytes(t, x);
            }
            catch (System.Exception ab)
            {
                Logger.Print(StringStore.StringTable.GetString470() + ab.Message);
                return;
            }
        }

        public static void ParseCommand()
        {
            string t;
            // Each use gets its own source name from Total. Main resets Total before each pass, so
            // the names match between passes.
            string v = StringStore.StringTable.GetString471() + EngineState.CommandCount.ToString();
            int u;
            bool x;

            EngineState.CommandCount++;
            x = EngineState.Context.Accept('"');
            // Double-quoted form: the text plus a suffix is pushed as source for the pass loop to
            // read next. Then either '#' sets Ceiling or 'K' moves both counters to a bank.
            if (x)
            {
                EngineState.Context.ReadDelimited('"');

                EngineState.Context.TokenText += StringStore.StringTable.GetString472();
                string y = string.Copy(EngineState.Context.TokenText);
                TokenReader.PushText(v, y);

                x = EngineState.Context.Accept('#');
                if (x)
                {
                    if (!x && EngineState.Context.NextToken() != TokenKind.HashSign)
                    {
                        Logger.Print(StringStore.StringTable.GetString473());
                        return;
                    }
                    EngineState.StackPointer = (int)(EngineState.Context.Evaluate(false));
                    return;
                }
                else if (EngineState.Context.Accept('K') == true)
                {
                    int z = (int)(EngineState.Context.Evaluate(false));
                    // Example: K 0 maps to 2, so the counters become 2 × 16384 + 16384 = 49152. K
                    // 5 maps to 0, giving 16384. Values outside 0 to 7 are not remapped, so 8
                    // gives 147456.
                    switch (z)
                    {
                        case 0:
                            z = 2;
                            break;
                        case 1:
                            z = 3;
                            break;
                        case 2:
                            z = 1;
                            break;
                        case 3:
                            z = 4;
                            break;
                        case 4:
                            z = 5;
                            break;
                        case 5:
                            z = 0;
                            break;
                        case 6:
                            z = 6;
                            break;
                        case 7:
                            z = 7;
                            break;
                    }
                    EngineState.PreviousAddress = EngineState.Address;
                    EngineState.Address = z * 16384 + 16384;
                    EngineState.MemoryOffset = EngineState.Address;
                    return;
                }

                Logger.Print(StringStore.StringTable.GetString474());
                EngineState.Context.SkipToEndOfLine();
                return;
            }

            x = EngineState.Context.Accept('\'');
            // Single-quoted form: it requires L "file", address. Pass 2 stores the file's bytes
            // from that address through StoreByte, so Limit and Line do not move and no label
            // record is made. The pushed text is popped again before returning.
            if (x)
            {
                EngineState.Context.ReadDelimited('\'');

                EngineState.Context.TokenText += StringStore.StringTable.GetString475();
                string y = string.Copy(EngineState.Context.TokenText);
                EngineState.Context.PushText(v, y);
                x = EngineState.Context.Accept('L');

                if (!x)
                {
                    Logger.Print(StringStore.StringTable.GetString476());
                    return;
                }

                if (EngineState.Context.NextToken() != TokenKind.StringLiteral)
                {
                    Logger.Print(StringStore.StringTable.GetString477());
                    return;
                }

                t = string.Copy(EngineState.Context.TokenText);

                x = EngineState.Context.Accept(',');
                if (!x)
                {
                    Logger.Print(StringStore.StringTable.GetString478());
                    return;
                }

                int aa = (int)(EngineState.Context.Evaluate(false));
                EngineState.Context.NextToken();

                string ab = FileCache.ResolveFilePath(t);
                if (ab == StringStore.StringTable.GetString4())
                {
                    Logger.Print(StringStore.StringTable.GetString479() + t);
                    return;
                }

                int ac = (int)(FileCache.GetFileSize(ab));
                object ad;

                if (EngineState.Pass == 2)
                {
                    Package ae = FileCache.LoadFile(ab);
                    if (ae != null)
                    {
                        for (u = 0; u < ac; u++)
                        {
                            StoreByte(aa++, (int)(ae.Data[u]));
                        }
                    }
                    else
                    {
                        Logger.Print(StringStore.StringTable.GetString479() + t);
                    }
                }

                ac = EngineState.Context.PopFrame(out ad);

                return;
            }
            Logger.Print(StringStore.StringTable.GetString480());
            EngineState.Context.SkipToEndOfLine();
        }

        /// <summary>
        /// Pass 2 loop, which stores bytes and writes files. The dispatch matches RunFirstPass,
        /// except that identifiers are looked up instead of defined and data directives store
        /// bytes.
        /// </summary>
        public static TokenKind RunSecondPass()
        {
            TokenKind t = TokenKind.None;
            while (t != TokenKind.EndOfFile)
            {
                if (EngineState.TraceAddresses == 1)
                {
                    System.Console.WriteLine(string.Format(StringStore.StringTable.GetString481(), EngineState.Address, EngineState.Context.LineNumber));
                }
                t = EngineState.Context.NextToken();

                // This is recorded before dispatch, so the first byte the statement emits is
                // tagged with this statement's file and line.
                CaptureLabel();
                switch (t)
                {
                    case TokenKind.Identifier:
                        ParseLabelReference();
                        break;

                    case TokenKind.For:
                        ParseFor();
                        break;

                    case TokenKind.Next:
                        ParseNext();
                        break;

                    case TokenKind.Print:
                        ParsePrint();
                        break;

                    case TokenKind.Display:
                        ParseDisplay();
                        break;

                    case TokenKind.StructStart:
                        StartStruct();
                        break;

                    case TokenKind.StructEnd:
                        EngineState.StructOffset = 0;
                        break;

                    case TokenKind.Include:
                        IncludeSource();
                        break;

                    case TokenKind.IncludeBinary:
                        IncludeBinary();
                        break;

                    case TokenKind.IncludeProgram:
                        IncludeProgram();
                        break;

                    case TokenKind.Command:
                        ParseCommand();
                        break;

                    case TokenKind.Org:
                        SetOrigin();
                        break;

                    case TokenKind.Disp:
                        SetLocation();
                        break;

                    case TokenKind.Align:
                        AlignOrigin();
                        break;

                    case TokenKind.Bank:
                        ParseBank();
                        break;

                    case TokenKind.EndOfFile:
                        {
                            // A result below -1 means the outermost source has ended. Otherwise
                            // the reader is back in the including file and the loop continues.
                            if (PopSource() < -1)
                            {
                                return TokenKind.None;
                            }
                            t = TokenKind.None;
                            break;
                        }

                    case TokenKind.EndMacro:
                        {
                            object u;
                            int w = EngineState.Context.PopFrame(out u);
                            MacroDepth--;
                            ExpansionOffset = SavedExpansionOffsets[MacroDepth];
                            EngineState.SetExpansion(EngineState.SavedExpansions[MacroDepth]);
                            if (w < -1)
                            {
                                return TokenKind.None;
                            }
                            t = TokenKind.None;
                            break;
                        }

                    case TokenKind.Hex:
                        EmitHexBytes();
                        break;

                    case TokenKind.Byte:
                        EmitStringBytes();
                        break;

                    case TokenKind.Word:
                        EmitWords();
                        break;

                    case TokenKind.Space:
                        EmitRepeat();
                        break;

                    case TokenKind.IfDef:
                        ParseConditional(ConditionalKind.Defined);
                        break;
                    case TokenKind.IfNotDef:
                        ParseConditional(ConditionalKind.NotDefined);
                        break;
                    case TokenKind.If:
                        ParseConditional(ConditionalKind.Expression);
                        break;

                    // ELSE and ENDIF return to ParseConditional, which called this loop for the
                    // branch being assembled.
                    case TokenKind.Else:
                        SkipElse();
                        return t;

                    case TokenKind.EndIf:
                        ParseEndIf();
                        // A stray ENDIF, reported by ParseEndIf, does not end the source.
                        if (EngineState.IfDepth >= 0)
                        {
                            return t;
                        }
                        EngineState.IfDepth = 0;
                        break;

                    case TokenKind.Save:
                        ParseSave();
                        break;

                    case TokenKind.SaveSnapshot:
                        ParseSaveSnapshot();
                        break;

                    case TokenKind.SaveImage:
                        ParseSaveImage();
                        break;

                    case TokenKind.SaveProgram:
                        ParseSaveProgram();
                        break;

                    case TokenKind.Device:
                        ParseDevice();
                        break;

                    case TokenKind.Colon:
                        continue;

                    default:
                        // The device flags are tested separately, so more than one emitter can
                        // receive the same instruction token.
                        if (EngineState.Scale != 0 || EngineState.Rank != 0 || EngineState.Tier != 0 || EngineState.Window != 0)
                        {
                            Z80Output.Emit(t);
                        }
                        if (EngineState.Slot != 0)
                        {
                            Mos6502Output.Emit(t);
                        }
                        if (EngineState.Quota != 0)
                        {
                            Z80NOutput.Emit(t);
                        }
                        break;
                }
            }
            return t;
        }

        /// <summary>
        /// Pass 1 loop. Each case must move Limit and Line by exactly the amount its RunSecondPass
        /// counterpart emits. Otherwise every label after it is off by the difference in pass 2.
        /// </summary>
        public static TokenKind RunFirstPass()
        {
            TokenKind t = TokenKind.None;
            while (t != TokenKind.EndOfFile)
            {
                t = EngineState.Context.NextToken();
                switch (t)
                {
                    case TokenKind.Identifier:
                        DefineLabel();
                        break;

                    case TokenKind.For:
                        ParseFor();
                        break;

                    case TokenKind.Next:
                        ParseNext();
                        break;

                    case TokenKind.Print:
                        ParsePrint();
                        break;

                    case TokenKind.Display:
                        ParseDisplay();
                        break;

                    case TokenKind.StructStart:
                        StartStruct();
                        break;

                    case TokenKind.StructEnd:
                        EngineState.StructOffset = 0;
                        break;

                    case TokenKind.Include:
                        IncludeSource();
                        break;

                    case TokenKind.IncludeBinary:
                        IncludeBinary();
                        break;

                    case TokenKind.IncludeProgram:
                        IncludeProgram();
                        break;

                    case TokenKind.Command:
                        ParseCommand();
                        break;

                    case TokenKind.Org:
                        SetOrigin();
                        break;

                    case TokenKind.Disp:
                        SetLocation();
                        break;

                    case TokenKind.Align:
                        AlignOrigin();
                        break;

                    case TokenKind.Bank:
                        ParseBank();
                        break;

                    case TokenKind.EndOfFile:
                        {
                            if (PopSource() < -1)
                            {
                                return t;
                            }
                            t = TokenKind.None;
                            break;
                        }

                    case TokenKind.EndMacro:
                        {
                            // An ENDM outside an expansion has no frame of its own to leave.
                            if (MacroDepth == 0)
                            {
                                Logger.Print("ENDM without MACRO");
                                break;
                            }
                            object u;
                            int w = EngineState.Context.PopFrame(out u);
                            MacroDepth--;
                            ExpansionOffset = SavedExpansionOffsets[MacroDepth];
                            EngineState.SetExpansion(EngineState.SavedExpansions[MacroDepth]);
                            // Leaving the outermost expansion clears the flags outright in this
                            // pass. RunSecondPass only restores the saved value.
                            if (MacroDepth == 0)
                            {
                                EngineState.SetExpansion(0);
                            }
                            if (w < -1)
                            {
                                return TokenKind.None;
                            }
                            t = TokenKind.None;
                            break;
                        }

                    case TokenKind.Hex:
                        {
                            // This uses the same digit scan as EmitHexBytes and counts whole pairs
                            // only. An odd trailing digit therefore adds nothing in either pass.
                            int u = CountHexBytes();
                            EngineState.Address += u;
                            EngineState.MemoryOffset += u;
                            break;
                        }

                    case TokenKind.Byte:
                        {
                            int u = CountTextBytes();
                            EngineState.Address += u;
                            EngineState.MemoryOffset += u;
                            break;
                        }

                    case TokenKind.Word:
                        {
                            // Word reuses the item count of Byte and doubles it, because EmitWords
                            // writes two bytes per item.
                            int u = CountTextBytes();
                            EngineState.Address += (u << 1);
                            EngineState.MemoryOffset += (u << 1);
                            break;
                        }

                    case TokenKind.Space:
                        {
                            // EmitRepeat stores nothing in Phase 1 and leaves the counters to this
                            // caller. In Phase 2 it advances them itself, and RunSecondPass ignores its
                            // result.
                            int u = EmitRepeat();
                            EngineState.Address += u;
                            EngineState.MemoryOffset += u;
                            break;
                        }

                    case TokenKind.IfDef:
                        ParseConditional(ConditionalKind.Defined);
                        break;
                    case TokenKind.IfNotDef:
                        ParseConditional(ConditionalKind.NotDefined);
                        break;
                    case TokenKind.If:
                        ParseConditional(ConditionalKind.Expression);
                        break;

                    case TokenKind.Else:
                        SkipElse();
                        return t;

                    case TokenKind.EndIf:
                        ParseEndIf();
                        // A stray ENDIF, reported by ParseEndIf, does not end the source.
                        if (EngineState.IfDepth >= 0)
                        {
                            return t;
                        }
                        EngineState.IfDepth = 0;
                        break;

                    case TokenKind.Device:
                        ParseDevice();
                        break;

                    case TokenKind.Save:
                        ParseSave();
                        break;

                    case TokenKind.SaveSnapshot:
                        ParseSaveSnapshot();
                        break;

                    case TokenKind.SaveImage:
                        ParseSaveImage();
                        break;

                    case TokenKind.SaveProgram:
                        ParseSaveProgram();
                        break;

                    // Unsupported tokens are reported only in this pass.
                    case TokenKind.Unsupported:
                        Logger.Print(StringStore.StringTable.GetString482());
                        break;

                    case TokenKind.Colon:
                        continue;

                    default:
                        if (EngineState.Scale != 0 || EngineState.Rank != 0 || EngineState.Tier != 0 || EngineState.Window != 0)
                        {
                            // t takes the result of Measure, so a measurer can replace the token.
                            // Returning EndOfFile ends this loop.
                            t = Z80Output.Measure(t);
                        }
                        if (EngineState.Slot != 0)
                        {
                            t = Mos6502Output.Measure(t);
                        }
                        if (EngineState.Quota != 0)
                        {
                            t = Z80NOutput.Measure(t);
                        }
                        break;
                }
            }
            return t;
        }

        /// <summary>
        /// Lets a conditional assemble its branch with the loop of the current pass. Phase 1 goes
        /// to RunFirstPass, and any other phase goes to RunSecondPass.
        /// </summary>
        public static TokenKind RunCurrentPass()
        {
            if (EngineState.Pass == 1)
            {
                return RunFirstPass();
            }
            return RunSecondPass();
        }

        /// <summary>
        /// NAME alone defines 1. In NAME=value the value is decimal, a leading '-' negates it, and
        /// '$' after that switches to hex: "X=$1F" gives 31 and "Y=-$10" gives -16. Letters A to F
        /// without '$' print a message and define nothing. Other characters are skipped.
        /// </summary>
        public static void ParseDefine(string t)
        {
            int u = 0;
            int v = t.Length;
            while (u < v && t[u] != '=')
            {
                u++;
            }
            if (u == v && u != 0)
            {
                Entry w = EntryStore.AddEntry(t, 1, EntryKind.Constant, false);
                w.End = 0;
                w.FileName = StringStore.StringTable.GetString483();
                w.LineNumber = 0;
            }
            else if (u < v && t[u] == '=')
            {
                u++;
                string x = StringStore.StringTable.GetString4();
                x = t.Substring(0, u - 1);
                int y = 0;
                bool z = false;
                if (t[u] == '-')
                {
                    z = true;
                    u++;
                }
                int aa = 10;
                if (t[u] == '$')
                {
                    aa = 16;
                    u++;
                }

                while (u < v)
                {
                    char ac = t[u];
                    if (ac >= '0' && ac <= '9')
                    {
                        y = y * aa + ac - '0';
                    }
                    else if (ac >= 'A' && ac <= 'F')
                    {
                        if (aa != 16)
                        {
                            System.Console.WriteLine(StringStore.StringTable.GetString484());
                            return;
                        }
                        y = y * aa + ac - 'A' + 10;
                    }
                    else if (ac >= 'a' && ac <= 'f')
                    {
                        if (aa != 16)
                        {
                            System.Console.WriteLine(StringStore.StringTable.GetString484());
                            return;
                        }
                        y = y * aa + ac - 'a' + 10;
                    }
                    u++;
                }
                if (z)
                {
                    y = -y;
                }

                Entry ad = EntryStore.AddEntry(x, y, EntryKind.Constant, false);
                ad.End = 0;
                ad.FileName = StringStore.StringTable.GetString483();
                ad.LineNumber = 0;
            }
        }

        /// <summary>
        /// The first non-option argument is the source and the second is the output. Without a
        /// second, the output name is the source name plus a fixed suffix. The define option
        /// consumes the argument after it.
        /// </summary>
        public static void ParseCommandLine(string[] t)
        {
            int u = 0;
            int v = t.Length;
            while (u < v)
            {
                if (t[u][0] == '-')
                {
                    // This option also makes Main save the symbol list after pass 2.
                    if (t[u] == StringStore.StringTable.GetString485())
                    {
                        EngineState.WriteSymbolList = 1;
                        EngineState.Version = 3;
                    }
                    if (t[u] == StringStore.StringTable.GetString487())
                    {
                        EngineState.Sequence = 1;
                    }
                    if (t[u] == StringStore.StringTable.GetString488())
                    {
                        u++;
                        ParseDefine(t[u]);
                    }
                    u++;
                }
                else
                {
                    if (u > v)
                    {
                        EngineState.SourceName = StringStore.StringTable.GetString4();
                        EngineState.OutputName = StringStore.StringTable.GetString4();
                        break;
                    }
                    EngineState.SourceName = t[u++];
                    if (u < v)
                    {
                        EngineState.OutputName = t[u++];
                    }
                    else
                    {
                        EngineState.OutputName = EngineState.SourceName;
                        EngineState.OutputName += StringStore.StringTable.GetString489();
                    }
                }
            }
        }

        static void Main(string[] t)
        {
            System.Console.WriteLine(StringStore.StringTable.GetString490() + GetVersion() + StringStore.StringTable.GetString491());
            System.Console.WriteLine(StringStore.StringTable.GetString492());

            Initialize();
            if (t.Length < 1)
            {
                System.Console.WriteLine();
                System.Console.WriteLine(StringStore.StringTable.GetString493());
                System.Console.WriteLine(StringStore.StringTable.GetString494());
                System.Console.WriteLine(StringStore.StringTable.GetString495());
                System.Console.WriteLine(StringStore.StringTable.GetString496());
                System.Console.WriteLine(StringStore.StringTable.GetString497());
                System.Console.WriteLine(StringStore.StringTable.GetString498());
                System.Console.WriteLine(StringStore.StringTable.GetString499());
                System.Console.WriteLine(StringStore.StringTable.GetString4());
                return;
            }
            ParseCommandLine(t);
            int sequence = EngineState.Sequence;

            Z80Output.Prepare();
            Z80NOutput.Prepare();
            EngineState.OverflowReported = false;
            System.Console.WriteLine(StringStore.StringTable.GetString500());
            EngineState.CommandCount = 0;
            EngineState.Height = 1;
            EngineState.Address = 0;
            EngineState.MemoryOffset = 0;
            EngineState.Mask = 0;
            EngineState.Scale = 1;
            EngineState.Slot = 0;
            EngineState.Quota = 0;
            EngineState.LabelRecords = new LabelRecordTable();
            EngineState.LabelRecords.HasChanges = true;

            TokenReader.SetScanMode(ScanMode.Standard);

            Z80Output.Reset();
            Z80NOutput.Reset();

            Mos6502Output.Reset();

            EngineState.Base = 0;
            EngineState.AlignPadding = 0;
            EngineState.Pass = 1;
            EngineState.Sequence = sequence;
            EngineState.Sign = 0;

            EngineState.NextExpansion = 1;
            Package u = FileCache.LoadFile(EngineState.SourceName);
            if (u == null)
            {
                System.Console.WriteLine(StringStore.StringTable.GetString501() + EngineState.SourceName);
                System.Console.WriteLine();
                System.Environment.ExitCode = -1;
                return;
            }

            EngineState.Context.PushSource(u.Key, u.Reader, u.Length(), 0, true);
            // Pass 1 runs with Phase 1 through RunFirstPass. It defines every label and advances
            // the counters by instruction and data sizes without storing a byte.
            RunFirstPass();
            // Errors in pass 1 stop the run before pass 2, with exit code -1.
            if (EngineState.GetErrorCount() != 0)
            {
                System.Environment.ExitCode = -1;
                return;
            }

            System.Console.WriteLine(StringStore.StringTable.GetString502());
            // Everything that pass 1 reset before it started is reset again here, so pass 2 starts
            // from the same counters and flags. A field added to the pass 1 reset list must be
            // added here too. Otherwise labels fixed in pass 1 will not match the addresses pass 2
            // emits at.
            EngineState.OverflowReported = false;
            BankRegistry.ClearBanks();
            EngineState.CommandCount = 0;
            EngineState.Height = 1;
            EngineState.Address = 0;
            EngineState.MemoryOffset = 0;
            EngineState.Mask = 0;
            EngineState.Scale = 1;
            EngineState.Slot = 0;
            EngineState.Quota = 0;
            EngineState.Mode = BankMode.Flat;
            EngineState.LabelRecords.HasChanges = false;
            TokenReader.SetScanMode(ScanMode.Standard);
            Z80Output.Reset();
            Z80NOutput.Reset();
            Mos6502Output.Reset();
            EngineState.AlignPadding = 0;
            EngineState.Base = 0;
            EngineState.Pass = 2;
            EngineState.Pass = 2;
            EngineState.Sequence = sequence;
            EngineState.Sign = 0;
            EngineState.NextExpansion = 1;

            // Memory exists only from here on. It is null during pass 1, so every path that stores
            // bytes must be guarded by Phase == 2 or be reachable only from RunSecondPass.
            Memory = new ByteBuffer(4194304);

            EngineState.Context.LinesProcessed = 0;
            u = FileCache.LoadFile(EngineState.SourceName);
            EngineState.Context.PushSource(u.Key, u.Reader, u.Length(), 0, true);
            RunSecondPass();

            System.Console.WriteLine(StringStore.StringTable.GetString503(), EngineState.Context.LinesProcessed, EngineState.GetErrorCount(), EngineState.NoteCount);
            if (EngineState.AlignPadding != 0)
            {
                System.Console.WriteLine(StringStore.StringTable.GetString504(), EngineState.AlignPadding);
            }
            if (EngineState.GetErrorCount() != 0)
            {
                System.Environment.ExitCode = -1;
                return;
            }

            // These are the same loader bytes as in ParseSaveProgram, stored after all source has
            // been assembled and only when Anchor is not -1.
            if (EngineState.StartAddress != -1)
            {
                if (EngineState.Step != 0)
                {
                    StoreByte(4097, 12);
                    StoreByte(4098, 16);
                    StoreByte(4099, 10);
                    StoreByte(4100, 0);
                    StoreByte(4101, 158);
                    StoreByte(4102, 32);
                    string gameName = EngineState.StartAddress.ToString();
                    int gameNameLen = gameName.Length;
                    for (int v = 0; v < gameNameLen; v++)
                    {
                        StoreByte(4103 + v, (int)gameName[v]);
                    }
                }
                if (EngineState.Level != 0)
                {
                    StoreByte(2049, 12);
                    StoreByte(2050, 8);
                    StoreByte(2051, 214);
                    StoreByte(2052, 7);
                    StoreByte(2053, 158);
                    StoreByte(2054, 32);
                    string gameName = EngineState.StartAddress.ToString();
                    int gameNameLen = gameName.Length;
                    for (int v = 0; v < gameNameLen; v++)
                    {
                        StoreByte(2055 + v, (int)gameName[v]);
                    }
                }
                if (EngineState.Slot != 0)
                {
                    StoreByte(8193, 10);
                    StoreByte(8194, 32);
                    StoreByte(8195, 10);
                    StoreByte(8196, 0);
                    StoreByte(8197, 254);
                    StoreByte(8198, 2);
                    StoreByte(8199, 32);
                    StoreByte(8200, 48);
                    StoreByte(8201, 0);
                    StoreByte(8202, 0);
                    StoreByte(8203, 0);
                    StoreByte(8204, 20);
                    StoreByte(8205, 0);
                    StoreByte(8206, 158);
                    StoreByte(8207, 32);

                    string gameName = EngineState.StartAddress.ToString();
                    int gameNameLen = gameName.Length;
                    int xx = 8208;
                    for (int v = 0; v < gameNameLen; v++)
                    {
                        StoreByte(xx++, (int)gameName[v]);
                    }
                    StoreByte(8202, (xx & 255));
                    StoreByte(8203, ((xx >> 8) & 255));
                    StoreByte(xx++, 0);
                    StoreByte(xx++, 0);
                }
            }

            // Cursor chooses SaveSnapshotFile. Otherwise a raw file is written, with the address prefix
            // when Stride is 1.
            if (EngineState.Cursor != 0)
            {
                SaveSnapshotFile(EngineState.OutputName);
            }
            else
            {
                WriteRawFile(EngineState.OutputName);
            }

            if (EngineState.WriteSymbolList == 1)
            {
                EngineState.Version = 3;
                EntryStore.SaveToFile(EngineState.OutputName, StringStore.StringTable.GetString505(), EngineState.LabelRecords);
            }

            if (EngineState.GetErrorCount() != 0)
            {
                // A nonzero extent sets exit code -1, even if files were already written.
                System.Environment.ExitCode = -1;
            }
        }
    }
}
