/*
 * Assembles source text in two passes driven by Main. RunFirstPass defines labels and advances
 * Address and MemoryOffset by measured sizes without storing bytes. Main then resets the counters
 * and device flags, allocates Memory and runs RunSecondPass, which stores bytes through the Emit
 * methods and StoreByte. Both loops read tokens from the one Tokenizer, send directives to the
 * methods here and hand instructions to whichever emitters the ParseDevice flags select. Macros,
 * conditionals, FOR loops and includes push and pop source frames on that tokenizer, and
 * conditionals recurse into the current pass loop. Main finally writes a snapshot or raw file and
 * an optional symbol list.
 */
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
        /// <summary>
        /// SaveNextFile multiplies its bank count by this to get the length it passes to WriteFile;
        /// 7 banks give 114688.
        /// </summary>
        public const int BankSize = 16384;

        /// <summary>
        /// Returns the executing assembly's version as text, which Main prints in its first console
        /// line.
        /// </summary>
        public static string GetVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The tokenizer made in Initialize, which also stores the same object in
        /// EngineState.Context; some methods here read through TokenReader and others through
        /// Context.
        /// </summary>
        public static Tokenizer TokenReader;

        /// <summary>
        /// Next free index in ExpansionBuffer. ExpandMacro writes from here and moves it past the
        /// new text, and the ENDM cases in the pass loops set it back from SavedExpansionOffsets.
        /// </summary>
        public static int ExpansionOffset;

        /// <summary>
        /// Count of open macro expansions, 0 outside any macro. ExpandMacro increments it before
        /// saving state at the new depth, and each ENDM case decrements it before restoring, so it
        /// indexes SavedExpansionOffsets and SavedExpansions.
        /// </summary>
        public static int MacroDepth;

        /// <summary>
        /// ExpandMacro builds each substituted body here and then copies it into a buffer of its
        /// own, so the tokenizer never reads this array directly.
        /// </summary>
        public static byte[] ExpansionBuffer;

        /// <summary>
        /// For each MacroDepth, the ExpansionOffset to return to when that expansion's ENDM is
        /// reached.
        /// </summary>
        public static int[] SavedExpansionOffsets;

        /// <summary>
        /// ExpandMacro adds each buffer it pushes as source; nothing here removes entries.
        /// </summary>
        public static List<ByteBuffer> Expansions;

        /// <summary>
        /// Target of every stored byte in pass 2. WriteRawFile, SaveSnapshotFile and SaveNextFile
        /// read its Data directly, and ParseSave hands it to FileCache.WriteSegment.
        /// </summary>
        public static ByteBuffer Memory;

        /// <summary>
        /// Receives instructions while any of Scale, Rank, Tier or Window is set: Measure in pass
        /// 1, Emit in pass 2. Main sets Scale to 1 before each pass, so this is the emitter in use
        /// until a DEVICE line changes the flags.
        /// </summary>
        public static InstructionEmitter Z80Output;

        /// <summary>
        /// Receives instructions while Quota is nonzero, which the DeviceQuota, DeviceSequence and
        /// DeviceSign cases set.
        /// </summary>
        public static InstructionEmitter Z80NOutput;

        /// <summary>
        /// Receives instructions while Slot is nonzero, which the DeviceSlot and DeviceAnchor cases
        /// set.
        /// </summary>
        public static InstructionEmitter Mos6502Output;

        /// <summary>
        /// Main calls this before checking its arguments. It resets the entry store, bank registry,
        /// engine state and file cache, creates the tokenizer and the three emitters, and puts the
        /// macro bookkeeping at depth 0 with ExpansionOffset 0.
        /// </summary>
        public static void Initialize()
        {
            EntryStore.ResetStore();
            BankRegistry.Initialize();
            EngineState.Reset();
            FileCache.Initialize();

            TokenReader = new Tokenizer();
            EngineState.Context = TokenReader;
            Z80Output = new InstructionEncoder();
            Z80NOutput = new InstructionEncoder();
            Mos6502Output = new Mos6502Emitter();
            // ExpansionBuffer is scratch space for expansion text. SavedExpansionOffsets is indexed
            // by MacroDepth, so expansions nest at most 16383 deep.
            ExpansionBuffer = new byte[2097152];
            SavedExpansionOffsets = new int[16384];
            Expansions = new List<ByteBuffer>();

            TokenReader.Reset();
            ExpansionOffset = 0;
            MacroDepth = 0;
            // Expansion value 0 belongs to code outside any macro, and each expansion takes the
            // next value from NextExpansion.
            EngineState.NextExpansion = 1;
            // This is the Expansion value that the ENDM leaving depth 1 restores.
            EngineState.SavedExpansions[0] = 0;
            // Rank, Tier and Window start clear here, and Main sets Scale, Slot and Quota before
            // each pass, so every emitter flag has a value before pass 1.
            EngineState.Pending = 0;
            EngineState.Rank = 0;
            EngineState.Tier = 0;
            EngineState.Window = 0;
            // This is the base entry: leaving the outermost expansion returns ExpansionOffset to 0.
            SavedExpansionOffsets[0] = ExpansionOffset;
        }

        /// <summary>
        /// File of the statement CaptureLabel last saw; together with labelLine it forms the
        /// pending record that FlushLabel writes at the next emitted byte.
        /// </summary>
        private static string labelFile;

        /// <summary>
        /// Line of that statement, or -1 once FlushLabel has written it, which stops further
        /// records until the next CaptureLabel.
        /// </summary>
        private static int labelLine;
        /// <summary>
        /// Every byte ends up here. LowestWritten and HighestWritten track the lowest and highest
        /// Memory offsets written, and WriteRawFile and the save routines size their output from
        /// them. Neither this method nor the Emit methods move Address or MemoryOffset; their
        /// callers do.
        /// </summary>
        static void StoreByte(int offset, int value)
        {
            // With Active zero, the byte goes to Memory's current position, and offset is used only
            // for the LowestWritten and HighestWritten bounds.
            if (EngineState.Active == 0)
            {
                Memory.WriteByte(value);
            }
            else
            {
                // An offset past Memory's length drops the byte and leaves the bounds unchanged.
                // The message prints once until OverflowReported is cleared, which Main does before
                // each pass.
                if (offset >= Memory.GetLength())
                {
                    if (!EngineState.OverflowReported)
                    {
                        Logger.Print(StringStore.StringTable.GetString430());
                    }
                    EngineState.OverflowReported = true;

                    return;
                }
                // With Active set, the offset decides the position, so bytes can be stored out of
                // order, as the loader blocks and the L form of ParseCommand do.
                Memory.WriteByteAt(offset, value);
            }
            // Bounds only widen. Storing at 0x8005 and then at 0x8000 leaves LowestWritten at most
            // 0x8000 and HighestWritten at least 0x8005, whatever order the writes came in.
            if (offset < EngineState.LowestWritten)
            {
                EngineState.LowestWritten = offset;
            }
            if (offset > EngineState.HighestWritten)
            {
                EngineState.HighestWritten = offset;
            }
        }

        /// <summary>
        /// RunSecondPass calls this for every token before dispatching it, so the pending record
        /// names the statement being assembled; a statement that stores no byte is simply
        /// overwritten by the next capture.
        /// </summary>
        public static void CaptureLabel()
        {
            labelFile = EngineState.Context.FileName;
            labelLine = EngineState.Context.LineNumber;
        }

        /// <summary>
        /// Writes one record tying the paged form of MemoryOffset to the captured file and line,
        /// then sets labelLine to -1, so a statement that emits several bytes records only its
        /// first. The Emit methods call this before storing; bytes that go to StoreByte directly,
        /// such as loader bytes, make no record.
        /// </summary>
        public static void FlushLabel()
        {
            if (!string.IsNullOrEmpty(labelFile) && labelLine != -1)
            {
                // In Flat mode ConvertAddress returns MemoryOffset unchanged; in Paged mode the
                // record holds the page-based form, so MemoryOffset 0x4000 is recorded as 0x14000.
                int pagedAddress = ConvertAddress(EngineState.MemoryOffset);
                EngineState.LabelRecords.AddRecord(pagedAddress, labelLine, labelFile);
                labelFile = StringStore.StringTable.GetString4();
                labelLine = -1;
            }
        }

        /// <summary>
        /// Stores one byte at MemoryOffset after flushing any pending label record; the caller
        /// moves Address and MemoryOffset, as every data loop here does right after the call.
        /// </summary>
        public static void EmitByte(int value)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, value);
        }

        /// <summary>
        /// Same as the int overload; the value is cast to int first, so bits above 32 are dropped
        /// before StoreByte sees it.
        /// </summary>
        public static void EmitByte(long value)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, (int)value);
        }

        /// <summary>
        /// Little-endian: 0x1234 stores 0x34 at MemoryOffset and 0x12 at MemoryOffset + 1. Neither
        /// counter moves here, so the caller adds 2.
        /// </summary>
        public static void EmitWord(int value)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, value & 255);
            // FlushLabel ran once, before the low byte, so the label record points at the word's
            // first byte.
            StoreByte(EngineState.MemoryOffset + 1, (value >> 8) & 255);
        }

        /// <summary>
        /// The long is cast to int before masking, so the two bytes match the int overload for the
        /// same low 32 bits: 0x12345678 stores 0x78 and then 0x56.
        /// </summary>
        public static void EmitWord(long value)
        {
            FlushLabel();
            StoreByte(EngineState.MemoryOffset, (int)value & 255);
            StoreByte(EngineState.MemoryOffset + 1, (int)(value >> 8) & 255);
        }

        /// <summary>
        /// Reads the token after DEVICE and updates EngineState flags. Both pass loops call it, and
        /// Main resets only some flags between passes, so pass 2 replays the same changes in source
        /// order. A token matching no case is consumed without a message.
        /// </summary>
        public static void ParseDevice()
        {
            TokenKind token = TokenReader.NextToken();
            switch (token)
            {
                // Active makes StoreByte place bytes by offset with a length check instead of
                // writing at Memory's current position; no case here clears it.
                case TokenKind.DeviceActive:
                    EngineState.Active = 1;
                    return;
                // Rank, Tier, Scale and Window all use Standard scan mode, and the pass loops
                // route instructions to Z80Output for any of them; each case sets its own flag and
                // clears the other emitter flags.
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
                // Slot switches to Extended scan mode and routes instructions to Mos6502Output; it
                // also selects the Slot loader block in ParseSaveProgram and Main.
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
                // Quota routes instructions to Z80NOutput under Alternate scan mode and sets Paged
                // mode, so label records and plain labels go through the page mapping of
                // ConvertAddress from here on.
                case TokenKind.DeviceQuota:
                    TokenReader.SetScanMode(ScanMode.Alternate);
                    EngineState.Quota = 1;
                    EngineState.Slot = 0;
                    EngineState.Scale = 0;
                    EngineState.Window = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Mode = BankMode.Paged;
                    return;
                // Both tokens give Combined scan mode, set Sequence, Sign and Quota, and select
                // Paged mode. Slot is not assigned here, so its value before this line stays in
                // force.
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
                // Stride and Cursor choose the final output in Main. Cursor selects
                // SaveSnapshotFile; otherwise WriteRawFile runs, and it puts the start address
                // first when Stride is 1.
                case TokenKind.DeviceStride:
                    EngineState.Stride = 1;
                    EngineState.Cursor = 0;
                    return;
                // Cursor clears Stride, Step and Level, which switches off the prefixed raw output
                // and the Step and Level loader blocks.
                case TokenKind.DeviceCursor:
                    EngineState.Cursor = 1;
                    EngineState.Stride = 0;
                    EngineState.Step = 0;
                    EngineState.Level = 0;
                    token = TokenReader.NextToken();
                    // An optional "= expr[:expr]" sets StartAddress, and after the colon
                    // StackPointer. The save routines and loader bytes use these.
                    if (token == TokenKind.Assign)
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
                // Level clears Step and Step clears Level, so the later of the two wins; like
                // Cursor and Step, it can also set StartAddress with '= expr'.
                case TokenKind.DeviceLevel:
                    EngineState.Level = 1;
                    EngineState.Step = 0;
                    token = TokenReader.NextToken();
                    if (token == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    return;
                // Anchor sets the same flags and scan mode as Slot and also takes an optional '=
                // expr' for StartAddress.
                case TokenKind.DeviceAnchor:
                    TokenReader.SetScanMode(ScanMode.Extended);
                    EngineState.Slot = 1;
                    EngineState.Quota = 0;
                    EngineState.Scale = 0;
                    EngineState.Rank = 0;
                    EngineState.Tier = 0;
                    EngineState.Window = 0;
                    token = TokenReader.NextToken();
                    if (token == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    return;
                // Step, Level and Slot each select one block of loader bytes. ParseSaveProgram
                // stores them, and so does Main when StartAddress is not -1.
                case TokenKind.DeviceStep:
                    EngineState.Step = 1;
                    token = TokenReader.NextToken();
                    if (token == TokenKind.Assign)
                    {
                        EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
                    }
                    else
                        TokenReader.UngetToken();
                    EngineState.Level = 0;
                    return;
                // DeviceNone changes nothing.
                case TokenKind.DeviceNone:
                    return;
            }
        }

        /// <summary>
        /// Address is the address the source sees, and MemoryOffset is the index into Memory where
        /// bytes land. PreviousAddress keeps the previous Address.
        /// </summary>
        public static void SetOrigin()
        {
            // PreviousAddress is saved even when the value is then refused, so it holds Address as
            // it was before this ORG.
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            long value = EngineState.Context.Evaluate(false);
            // With no CurrentBank, both counters take the value.
            if (EngineState.CurrentBank == null)
            {
                EngineState.Address = (int)value;
                EngineState.MemoryOffset = EngineState.Address;
                return;
            }
            if (value < EngineState.CurrentBank.Origin)
            {
                Logger.Print(StringStore.StringTable.GetString431());
                return;
            }
            EngineState.Address = (int)value;
            // Example: bank Origin 0xC000, bank MemoryOffset 0x14000 and an origin of 0xC010 give
            // MemoryOffset 0x14010. A value below Origin is refused, and the counters stay as they
            // were.
            int offset = EngineState.Address - EngineState.CurrentBank.Origin;
            EngineState.MemoryOffset = EngineState.CurrentBank.MemoryOffset + offset;
        }

        public static void AlignOrigin()
        {
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            long alignment = EngineState.Context.Evaluate(false);
            // Only positive powers of two pass: 256 & 255 is 0, while 0 fails the first test and
            // 48 & 47 is 32. A refused value leaves Address unchanged, with PreviousAddress
            // already updated.
            if (alignment <= 0 || (alignment & (alignment - 1)) != 0)
            {
                Logger.Print(StringStore.StringTable.GetString432());
                return;
            }
            // Rounds up: PreviousAddress 0x8003 with alignment 256 gives 0x8100, and AlignPadding
            // grows by 253, which Main reports as a total. MemoryOffset is rounded on its own to
            // its next multiple, so it may move by a different amount.
            int address = (EngineState.PreviousAddress + (((int)alignment) - 1)) & ~(((int)alignment) - 1);
            EngineState.AlignPadding += (address - EngineState.PreviousAddress);
            // MemoryOffset 0x14003 with alignment 256 gives 0x14100, the same 253-byte step as
            // Address; the two steps are equal exactly when both values have the same low bits.
            int offset = (EngineState.MemoryOffset + (((int)alignment) - 1) & ~(((int)alignment) - 1));
            EngineState.Address = address;
            EngineState.MemoryOffset = offset;
        }

        /// <summary>
        /// A name alone selects an existing bank. "name, address, origin" derives page and offset
        /// from the address. "name, page:offset, origin" gives them directly.
        /// </summary>
        public static void ParseBank()
        {
            // The first token must be an identifier, since it names the bank in every form.
            if (EngineState.Context.NextToken() != TokenKind.Identifier)
            {
                Logger.Print(StringStore.StringTable.GetString433());
                return;
            }
            string name = EngineState.Context.TokenText;
            int page = 0;
            int offset = 0;
            if (EngineState.Context.Accept(','))
            {
                page = (int)(EngineState.Context.Evaluate(false));
                if (EngineState.Context.Accept(':'))
                {
                    // Pages above 2047 are reported but still used after masking, so 2049 becomes
                    // page 1.
                    if (page > 2047)
                    {
                        Logger.Print(StringStore.StringTable.GetString434());
                    }
                    page &= 2047;
                    offset = (int)(EngineState.Context.Evaluate(false));
                }
                else
                {
                    // Address form: the value minus 0x4000 is split into 8K units. Address 0xC000
                    // gives tmp 0x8000, unit 4 and offset 0; address 0x5234 gives unit 0 and
                    // offset 0x1234.
                    int tmp = page - 16384;
                    page = ((tmp / 8192) & 255);
                    offset = tmp & 8191;
                    // Units 0 to 15 are remapped, so unit 4 becomes page 0 and unit 0 becomes page
                    // 10; any other unit, such as 16 from address 0x24000, passes through as the
                    // page.
                    switch (page)
                    {
                        case 0:
                            page = 10;
                            break;
                        case 1:
                            page = 11;
                            break;
                        case 2:
                            page = 4;
                            break;
                        case 3:
                            page = 5;
                            break;
                        case 4:
                            page = 0;
                            break;
                        case 5:
                            page = 1;
                            break;
                        case 6:
                            page = 2;
                            break;
                        case 7:
                            page = 3;
                            break;
                        case 8:
                            page = 6;
                            break;
                        case 9:
                            page = 7;
                            break;
                        case 10:
                            page = 8;
                            break;
                        case 11:
                            page = 9;
                            break;
                        case 12:
                            page = 12;
                            break;
                        case 13:
                            page = 13;
                            break;
                        case 14:
                            page = 14;
                            break;
                        case 15:
                            page = 15;
                            break;
                    }
                }

                // The origin part is required in both forms; without its comma the bank is neither
                // created nor selected.
                if (!EngineState.Context.Accept(','))
                {
                    Logger.Print(StringStore.StringTable.GetString435());
                    return;
                }
                int origin = (int)(EngineState.Context.Evaluate(false));
                BankRegistry.CreateBank(name, page, offset, origin);
                return;
            }

            BankRegistry.SelectBank(name);
        }

        /// <summary>
        /// Only Address moves, so labels take the new address while bytes keep landing at
        /// MemoryOffset.
        /// </summary>
        public static void SetLocation()
        {
            EngineState.PreviousAddress = EngineState.Address;
            EngineState.Address = (int)(EngineState.Context.Evaluate(false));
        }

        /// <summary>
        /// Takes the next token's text as the file name, whatever the token's kind, and pushes the
        /// loaded file as a new source. The pass loop reads it next, and its EndOfFile pops back to
        /// the including source.
        /// </summary>
        public static void IncludeSource()
        {
            EngineState.Context.NextToken();
            Package package = FileCache.LoadFile(EngineState.Context.TokenText);
            if (package != null)
            {
                EngineState.Context.PushSource(package.Key, package.Reader, package.Length(), 0, false);
            }
            else
                Logger.Print(StringStore.StringTable.GetString436() + EngineState.Context.TokenText + StringStore.StringTable.GetString437());
        }

        /// <summary>
        /// Includes raw file bytes: "file"[, offset[, length]]. Offset defaults to 0, and a length
        /// of -1 means up to the end of the file. Pass 1 only advances the counters by the size,
        /// and pass 2 reads and emits the bytes.
        /// </summary>
        public static void IncludeBinary()
        {
            string fileName;
            long offset = 0;
            long length = -1;
            int index = 0;

            if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
            {
                fileName = EngineState.Context.TokenText;
            }
            else
            {
                EngineState.Context.UngetToken();
                Logger.Print(StringStore.StringTable.GetString438());
                return;
            }
            if (EngineState.Context.NextToken() == TokenKind.Comma)
            {
                offset = EngineState.Context.Evaluate(false);
                // A negative offset is refused before the file is looked at.
                if (offset < 0)
                {
                    Logger.Print(StringStore.StringTable.GetString439());
                    return;
                }
                if (EngineState.Context.NextToken() == TokenKind.Comma)
                {
                    length = EngineState.Context.Evaluate(false);
                }
                else
                    EngineState.Context.UngetToken();
            }
            else
                EngineState.Context.UngetToken();

            string path = FileCache.ResolveFilePath(fileName);
            int size = (int)(FileCache.GetFileSize(path));

            // With a length, offset plus length must fit in the file: a 1000-byte file accepts
            // offset 100 with length 200, giving 200 bytes, but refuses offset 900 with length
            // 200.
            if (length != -1)
            {
                if (length + offset <= size)
                {
                    size = (int)length;
                }
                else
                {
                    Logger.Print(StringStore.StringTable.GetString440() + fileName + StringStore.StringTable.GetString441());
                    return;
                }
            }
            else
            {
                // Without a length, the rest of the file after offset is taken, so offset 100 in a
                // 1000-byte file gives 900 bytes.
                if (offset > 0)
                {
                    size -= (int)offset;
                }
            }
            // An offset past the end without a length leaves a negative size: offset 1200 in a
            // 1000-byte file gives -200, which is reported, and nothing advances.
            if (size < 0)
            {
                Logger.Print(StringStore.StringTable.GetString442() + fileName + StringStore.StringTable.GetString441());
                return;
            }
            // Pass 1 must advance by the same size that pass 2 emits, because labels after the
            // include depend on it.
            if (EngineState.Pass == 2)
            {
                byte[] data = new byte[size];
                try
                {
                    using (System.IO.FileStream fs = System.IO.File.OpenRead(path))
                    {
                        fs.Seek(offset, System.IO.SeekOrigin.Begin);
                        fs.Read(data, 0, size);
                    }
                }
                catch (System.Exception e)
                {
                    // A read failure is reported with the exception message, and nothing is
                    // emitted.
                    Logger.Print(StringStore.StringTable.GetString442() + fileName + StringStore.StringTable.GetString443() + e.Message);
                    return;
                }
                // Each byte goes through EmitByte, so only the first one makes a label record, and
                // the counters move one byte at a time.
                for (index = 0; index < data.Length; index++)
                {
                    EmitByte(data[index]);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            else
            {
                EngineState.Address += size;
                EngineState.MemoryOffset += size;
            }
        }

        /// <summary>
        /// Includes a file without its first two bytes. Pass 1 advances the counters by the size
        /// minus 2, and pass 2 emits bytes 2 onward, so a 258-byte file adds 256 bytes in both
        /// passes.
        /// </summary>
        public static void IncludeProgram()
        {
            string fileName;
            int index = 0;

            if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
            {
                fileName = EngineState.Context.TokenText;
            }
            else
            {
                EngineState.Context.UngetToken();
                Logger.Print(StringStore.StringTable.GetString444());
                return;
            }

            fileName = FileCache.ResolveFilePath(fileName);
            int size = (int)(FileCache.GetFileSize(fileName));
            // A size of -1 from GetFileSize is reported with the resolved path, and nothing
            // advances.
            if (size == -1)
            {
                Logger.Print(StringStore.StringTable.GetString442() + fileName);
                return;
            }

            if (EngineState.Pass == 2)
            {
                byte[] data;
                try
                {
                    data = System.IO.File.ReadAllBytes(fileName);
                }
                catch (System.Exception e)
                {
                    Logger.Print(StringStore.StringTable.GetString445() + fileName + StringStore.StringTable.GetString443() + e.Message);
                    return;
                }

                // Index starts at 2 and runs up to the size found before reading, which matches
                // the size - 2 that pass 1 used.
                for (index = 2; index < size; index++)
                {
                    EmitByte(data[index]);

                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            else
            {
                EngineState.Address += (size - 2);
                EngineState.MemoryOffset += (size - 2);
            }
        }

        /// <summary>
        /// Ends the current source frame. Both pass loops treat a result below -1 as no outer frame
        /// left and return.
        /// </summary>
        public static int PopSource()
        {
            object item;
            return EngineState.Context.PopFrame(out item);
        }

        /// <summary>
        /// Reads raw bytes from the reader's offset, skipping spaces, tabs and line breaks and one
        /// byte other than a hex digit that opens the text, such as a quote. It then gathers hex
        /// digits into HexDigits until the first non-hex byte, taken only when it is the opening
        /// one, and moves the reader's Offset past what it read.
        /// </summary>
        public static void ReadHexText()
        {
            // Reading starts at the tokenizer's Offset and works on raw bytes, bypassing its
            // tokens.
            ByteBuffer source = EngineState.Context.Source;
            source.Position = EngineState.Context.Offset;
            EngineState.HexDigits = StringStore.StringTable.GetString4();
            int opening = 0;

            while (!source.IsAtEnd())
            {
                opening = source.ReadByte();
                if (opening == 32 || opening == 9 || opening == 10 || opening == 13)
                {
                    continue;
                }
                else
                {
                    // A hex digit is pushed back so it starts the digits. Only a non-hex opening
                    // byte, such as a quote, is consumed and later matched as the closing byte.
                    if (opening < 128 && Tokenizer.HexValues[opening] != -1)
                    {
                        source.Position--;
                    }
                    break;
                }
            }

            // If the source ends before any text, HexDigits keeps its reset value and Offset moves
            // to the end.
            if (source.IsAtEnd())
            {
                EngineState.Context.Offset = source.Position;
                return;
            }

            // Example: "C30080" gives HexDigits C30080 and consumes the closing quote; "C3 00"
            // stops at the space, which is put back, giving C3.
            int current;
            do
            {
                current = source.ReadByte();
                if (current >= 128 || Tokenizer.HexValues[current] == -1)
                {
                    if (current != opening)
                    {
                        source.Position--;
                    }
                    break;
                }
                EngineState.HexDigits += ((char)current).ToString();
            } while (!source.IsAtEnd());
            EngineState.Context.Offset = source.Position;
        }

        /// <summary>
        /// Pass 1 size of a HEX line is the digit count divided by 2, so ABC counts 1 byte, which
        /// matches what EmitHexBytes stores for it.
        /// </summary>
        public static int CountHexBytes()
        {
            ReadHexText();
            return (EngineState.HexDigits.Length / 2);
        }

        public static int EmitHexBytes()
        {
            int index = 0;

            ReadHexText();
            int digitCount = EngineState.HexDigits.Length;

            while (index != EngineState.HexDigits.Length)
            {
                // The first digit of a pair gives the high nibble: A then B stores 0xAB.
                int value = Tokenizer.HexValues[EngineState.HexDigits[index++]] << 4;
                // A lone last digit is dropped without storing, so ABC stores only 0xAB.
                if (index == EngineState.HexDigits.Length)
                {
                    break;
                }
                value |= Tokenizer.HexValues[EngineState.HexDigits[index++]];

                EmitByte(value);
                EngineState.Address++;
                EngineState.MemoryOffset++;
            }

            // The return value is the digit count halved, the same value CountHexBytes gives;
            // RunSecondPass does not use it.
            return digitCount / 2;
        }

        /// <summary>
        /// Counts the bytes of a Byte line in pass 1 without storing. Each string adds its length
        /// and each expression adds 1, so "AB", 13, 0 counts 4. RunFirstPass doubles the result for
        /// Word lines.
        /// </summary>
        public static int CountTextBytes()
        {
            int line = EngineState.Context.LineNumber;
            int count = 0;
            // The loop also ends when reading moves to a later line, so a list ends with its line.
            while (line == EngineState.Context.LineNumber)
            {
                if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
                {
                    count += EngineState.Context.TokenText.Length;
                    if (EngineState.Context.NextToken() != TokenKind.Comma)
                    {
                        EngineState.Context.UngetToken();
                        return count;
                    }
                }
                else
                {
                    EngineState.Context.UngetToken();
                    EngineState.Context.Evaluate(false);
                    count++;
                    // If Evaluate went past the end of the line, the comma check is skipped and
                    // the loop condition ends the list.
                    if (line == EngineState.Context.LineNumber)
                    {
                        if (EngineState.Context.NextToken() != TokenKind.Comma)
                        {
                            EngineState.Context.UngetToken();
                            return count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Reads count[, fill], with fill defaulting to 0. Count is returned in both passes, and
        /// only pass 2 stores bytes, so a count of 4 with a fill of 0x1FF stores four 0xFF bytes.
        /// </summary>
        public static int EmitRepeat()
        {
            int index, count;
            int fill = 0;
            count = (int)(EngineState.Context.Evaluate(true));
            if (EngineState.Context.NextToken() == TokenKind.Comma)
            {
                fill = (int)(EngineState.Context.Evaluate(false));
            }
            else
                EngineState.Context.UngetToken();

            if (EngineState.Pass == 2)
            {
                for (index = 0; index < count; index++)
                {
                    EmitByte(fill & 255);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                }
            }
            return count;
        }

        /// <summary>
        /// Pass 2 counterpart of CountTextBytes with the same parsing, but each string character
        /// and each expression value goes to EmitByte, and the counters move one byte at a time.
        /// "AB", 13 stores 0x41, 0x42 and 0x0D and returns 3.
        /// </summary>
        public static int EmitStringBytes()
        {
            int line = EngineState.Context.LineNumber;
            int count = 0;
            while (line == EngineState.Context.LineNumber)
            {
                if (EngineState.Context.NextToken() == TokenKind.StringLiteral)
                {
                    string text = EngineState.Context.TokenText;
                    count += text.Length;
                    int index = 0;
                    while (index != text.Length)
                    {
                        EmitByte((int)text[index++]);
                        EngineState.Address++;
                        EngineState.MemoryOffset++;
                    }
                    if (EngineState.Context.NextToken() != TokenKind.Comma)
                    {
                        EngineState.Context.UngetToken();
                        return count;
                    }
                }
                else
                {
                    EngineState.Context.UngetToken();
                    int value = (int)(EngineState.Context.Evaluate(false));
                    count++;
                    EmitByte(value);
                    EngineState.Address++;
                    EngineState.MemoryOffset++;
                    if (line == EngineState.Context.LineNumber)
                    {
                        if (EngineState.Context.NextToken() != TokenKind.Comma)
                        {
                            EngineState.Context.UngetToken();
                            return count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Each expression becomes one little-endian word, and the counters move by 2 per word. The
        /// cast to ushort keeps the low 16 bits, so -1 stores FF FF and 0x12345 stores 45 23.
        /// </summary>
        public static int EmitWords()
        {
            int line = EngineState.Context.LineNumber;
            int count = 0;
            while (line == EngineState.Context.LineNumber)
            {
                int value = (int)(EngineState.Context.Evaluate(false));
                count++;
                EmitWord((ushort)value);
                EngineState.Address += 2;
                EngineState.MemoryOffset += 2;
                if (line == EngineState.Context.LineNumber)
                {
                    if (EngineState.Context.NextToken() == TokenKind.Comma)
                    {
                        // A comma read from a later line is put back and ends the list, so a comma
                        // does not carry the list onto the next line.
                        if (line != EngineState.Context.LineNumber)
                        {
                            EngineState.Context.UngetToken();
                            return count;
                        }
                    }
                    else
                    {
                        EngineState.Context.UngetToken();
                        return count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Called from DefineLabel for 'name MACRO' in pass 1. It records where the body starts in
        /// the current source, then reads tokens up to ENDM without assembling them, leaving the
        /// tokenizer after ENDM so the pass loop continues past the definition.
        /// </summary>
        public static void CaptureMacroBody(Entry macro)
        {
            TokenKind token;
            ByteBuffer source = EngineState.Context.Source;
            source.Position = EngineState.Context.Offset;
            // The line break is skipped directly in the buffer, bypassing the tokenizer, so the
            // line counters are advanced by hand.
            source.SkipLineBreak();
            EngineState.Context.Offset = source.Position;
            EngineState.Context.LineNumber++;
            EngineState.Context.LinesProcessed++;
            // Value is the offset of the first byte after the MACRO line's break, and Body is the
            // buffer those offsets index. ExpandMacro reads the body back from Body between Value
            // and End.
            macro.Value = source.Position;
            macro.Body = source;
            token = EngineState.Context.NextToken();
            while (token != TokenKind.EndOfFile)
            {
                source.Position = EngineState.Context.Offset;
                if (token == TokenKind.EndMacro)
                {
                    // End is taken after the ENDM token has been read, so the stored body ends with
                    // ENDM itself. When an expansion is replayed, reaching that ENDM is what makes
                    // the pass loops pop the frame and restore MacroDepth, ExpansionOffset and
                    // Expansion.
                    macro.End = source.Position;
                    int length = (int)(macro.End - macro.Value);
                    byte[] body = new byte[length];
                    System.Array.Copy(source.Data, macro.Value, body, 0L, length);
                    ByteBuffer.BytesToString(body);
                    return;
                }
                token = EngineState.Context.NextToken();
            }
            // Reaching the end of the source without ENDM reports the error and leaves End unset.
            Logger.Print(StringStore.StringTable.GetString446());
        }

        /// <summary>
        /// Splits the rest of the line into MacroArguments[0], MacroArguments[1] and so on at
        /// commas. Spaces and tabs outside quotes are dropped, even inside an argument. Reading
        /// stops before a line break or ';', so the tokenizer reads that byte again.
        /// </summary>
        public static void ReadArgumentList()
        {
            ByteBuffer source = EngineState.Context.Source;
            source.Position = EngineState.Context.Offset;
            int ch;
            int argLength;
            int argIndex = 0;
            // All slots are cleared first, so an argument the call does not give stays null and
            // ExpandMacro reports any reference to it.
            System.Array.Clear(EngineState.MacroArguments);
            // The first argument goes in slot 0, so a body refers to it as \0. For 1, 'a b', "x y"
            // the slots hold 1, a b and "x y" with its quotes.
            EngineState.MacroArguments[0] = StringStore.StringTable.GetString4();
            argLength = 0;

            while (!source.IsAtEnd())
            {
                ch = source.ReadByte();
                if (ch == 32 || ch == 9)
                {
                    continue;
                }
                if (ch == 10 || ch == 13 || ch == 59)
                {
                    source.Position--;
                    EngineState.Context.Offset = source.Position;
                    return;
                }
                // A comma inside quotes never reaches here, because the quote loops below read on
                // to the closing quote.
                if (ch == 44)
                {
                    argIndex++;
                    EngineState.MacroArguments[argIndex] = StringStore.StringTable.GetString4();
                    argLength = 0;
                    continue;
                }
                // Single quotes are dropped, and their inner text is kept as it is, spaces
                // included.
                if (ch == 39)
                {
                    ch = source.ReadByte();
                    while (ch != 39)
                    {
                        EngineState.MacroArguments[argIndex] += ((char)ch).ToString();
                        ch = source.ReadByte();
                        argLength++;
                        if (argLength == 4096)
                        {
                            Logger.Print(StringStore.StringTable.GetString447());
                        }
                    }
                    continue;
                }
                // Double quotes are kept around the text, so the substituted text still carries
                // them.
                if (ch == 34)
                {
                    EngineState.MacroArguments[argIndex] += ((char)ch).ToString();
                    argLength++;
                    if (argLength == 4096)
                    {
                        Logger.Print(StringStore.StringTable.GetString447());
                    }
                    ch = source.ReadByte();
                    while (ch != 34)
                    {
                        EngineState.MacroArguments[argIndex] += ((char)ch).ToString();
                        ch = source.ReadByte();
                        argLength++;
                        if (argLength == 4096)
                        {
                            Logger.Print(StringStore.StringTable.GetString447());
                        }
                    }
                    EngineState.MacroArguments[argIndex] += ((char)ch).ToString();
                    argLength++;
                    if (argLength == 4096)
                    {
                        Logger.Print(StringStore.StringTable.GetString447());
                    }
                    continue;
                }
                EngineState.MacroArguments[argIndex] += ((char)ch).ToString();
                argLength++;
                if (argLength == 4096)
                {
                    Logger.Print(StringStore.StringTable.GetString447());
                }
            }
            // Reaching the end of the source without a line break or ';' is reported, and the
            // arguments read so far stay.
            Logger.Print(StringStore.StringTable.GetString448());
        }

        /// <summary>
        /// Expands a macro call. The arguments are read from the calling line, the body between
        /// Value and End is copied into ExpansionBuffer with backslash references replaced, and the
        /// result is pushed as a new source that the pass loop reads next.
        /// </summary>
        public static void ExpandMacro(Entry macro)
        {
            int end, nextOffset;
            int start = nextOffset = ExpansionOffset;
            // Each expansion saves its own Expansion value in SavedExpansions and the
            // ExpansionBuffer offset in SavedExpansionOffsets at its new depth. The ENDM case in
            // both pass loops restores them on the way out. SetExpansion receives a different
            // NextExpansion value for each expansion.
            MacroDepth++;
            EngineState.SavedExpansions[MacroDepth] = EngineState.NextExpansion;
            SavedExpansionOffsets[MacroDepth] = ExpansionOffset;
            EngineState.SetExpansion(EngineState.NextExpansion++);

            // Arguments are read from where the tokenizer stopped after the macro name.
            ReadArgumentList();
            int ch, position, argument;

            ByteBuffer body = macro.Body;
            body.Position = (int)(macro.Value);
            end = (int)(macro.End);
            position = start;
            string text = StringStore.StringTable.GetString4();
            while (body.Position != end)
            {
                ch = body.ReadByte();
                if (ch == 92)
                {
                    ch = body.ReadByte();
                    argument = 0;
                    // A backslash followed by '0' to '9', or by 'A' to 'F' in either case, picks
                    // slots 0 to 15, so \1 inserts the second argument and \a the eleventh. Any
                    // other character after the backslash is dropped, and slot 0 is inserted.
                    switch (ch)
                    {
                        case 48:
                            argument = 0;
                            break;
                        case 49:
                            argument = 1;
                            break;
                        case 50:
                            argument = 2;
                            break;
                        case 51:
                            argument = 3;
                            break;
                        case 52:
                            argument = 4;
                            break;
                        case 53:
                            argument = 5;
                            break;
                        case 54:
                            argument = 6;
                            break;
                        case 55:
                            argument = 7;
                            break;
                        case 56:
                            argument = 8;
                            break;
                        case 57:
                            argument = 9;
                            break;
                        case 65:
                        case 97:
                            argument = 10;
                            break;
                        case 66:
                        case 98:
                            argument = 11;
                            break;
                        case 67:
                        case 99:
                            argument = 12;
                            break;
                        case 68:
                        case 100:
                            argument = 13;
                            break;
                        case 69:
                        case 101:
                            argument = 14;
                            break;
                        case 70:
                        case 102:
                            argument = 15;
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
                    // A slot the call did not fill is reported with the macro name, and nothing is
                    // inserted.
                    if (EngineState.MacroArguments[argument] == null)
                    {
                        Logger.Print(StringStore.StringTable.GetString449() + macro.Name);
                    }
                    else
                    {
                        for (int i = 0; i < EngineState.MacroArguments[argument].Length; i++)
                        {
                            ExpansionBuffer[position++] = (byte)(EngineState.MacroArguments[argument][i]);
                            text += EngineState.MacroArguments[argument][i].ToString();
                            // nextOffset advances with position, so both end at the byte after the
                            // expanded text.
                            nextOffset++;
                        }
                    }
                }
                else
                {
                    ExpansionBuffer[position++] = (byte)ch;
                    text += ((char)ch).ToString();
                    nextOffset++;
                }
            }

            // The text is copied out of ExpansionBuffer with the platform line break appended, so
            // the last body line is terminated. The copy keeps the pushed source apart from later
            // writes to ExpansionBuffer. For example, 40 bytes of expansion with a two-character
            // line break give a 42-byte buffer.
            int length = position - start;
            length += System.Environment.NewLine.Length;
            byte[] expansion = new byte[length];
            System.Array.Copy(ExpansionBuffer, start, expansion, 0, length);
            if (System.Environment.NewLine.Length == 1)
            {
                expansion[length - 1] = (byte)(System.Environment.NewLine[0]);
            }
            else
            {
                expansion[length - 2] = (byte)(System.Environment.NewLine[0]);
                expansion[length - 1] = (byte)(System.Environment.NewLine[1]);
            }
            ByteBuffer buffer = new ByteBuffer(expansion);
            // Expansions holds every expansion buffer for the rest of the run.
            Expansions.Add(buffer);

            // The pushed source is named from the macro name between two string table pieces.
            string name = StringStore.StringTable.GetString450() + macro.Name + StringStore.StringTable.GetString441();
            // ExpansionOffset moves past this expansion's text, so a nested expansion writes its
            // text behind it.
            ExpansionOffset = nextOffset;

            // The pushed text ends with ENDM, since CaptureMacroBody set End after it, so the ENDM
            // case of the pass loop unwinds this frame.
            EngineState.Context.PushSource(name, buffer, buffer.GetLength(), 0, false);
        }

        /// <summary>
        /// Converts a linear Memory offset to a paged address when Mode is Paged and returns it
        /// unchanged otherwise. Each 16K range picks a page, which is doubled into 8K units, so the
        /// result is page * 16384 plus the offset within the 16K.
        /// </summary>
        public static int ConvertAddress(int address)
        {
            int result = address;
            if (EngineState.Mode == BankMode.Paged)
            {
                int page = 0;
                int offset = address & 16383;
                // Examples: 0x4000 gives page 5 and 0x14000; 0x8000 gives page 2 and 0x8000 again;
                // 0xC000 gives page 0 and 0; 0xE000 gives 0x2000; 0x10000 gives page 1 and 0x4000.
                if (address >= 16384 && address < 32768)
                {
                    page = 5;
                }
                else if (address >= 32768 && address < 49152)
                {
                    page = 2;
                }
                else if (address >= 49152 && address < 65536)
                {
                    page = 0;
                }
                else if (address >= 65536 && address < 81920)
                {
                    page = 1;
                }
                else if (address >= 81920 && address < 98304)
                {
                    page = 3;
                }
                else if (address >= 98304 && address < 114688)
                {
                    page = 4;
                }
                else
                {
                    // Addresses from 0x1C000 upward use (address - 16384) / 16384, so 0x1C000 gives
                    // page 6. Addresses below 0x4000 give page 0.
                    page = System.Math.Max(0, (address - 16384) / 16384);
                }
                page <<= 1;
                if ((offset & 8192) != 0)
                {
                    page++;
                }
                offset &= 8191;
                result = page * 8192 + offset;
            }
            return result;
        }

        /// <summary>
        /// Pass 1 handler for a statement that starts with an identifier. It checks the name, peeks
        /// at the next token to tell a definition from a label, creates the entry and then handles
        /// EQU or '=', SET, the two reserve forms, MACRO or a plain label.
        /// </summary>
        public static void DefineLabel()
        {
            Entry entry;
            TokenKind token;
            string name = EngineState.Context.TokenText;
            bool misplaced = false;
            // '@', '.' and '!' are allowed only as the first character: .loop passes, while a.b is
            // reported with its line and file.
            for (int i = 1; i < name.Length; i++)
            {
                if (name[i] == '@' || name[i] == '.' || name[i] == '!')
                {
                    misplaced = true;
                    break;
                }
            }
            if (misplaced)
            {
                Logger.Print(string.Format(StringStore.StringTable.GetString451(), name, EngineState.Context.LineNumber, EngineState.Context.FileName));
                return;
            }
            bool isDefinition = false;
            // The next token is peeked and restored, so that AddEntry can be told whether this
            // line defines the name.
            Token backup = EngineState.Context.SaveToken();
            TokenKind next = EngineState.Context.NextToken();
            EngineState.Context.RestoreToken(backup);
            if (next == TokenKind.Equ || next == TokenKind.Assign || next == TokenKind.Set ||
                next == TokenKind.ReserveByte || next == TokenKind.ReserveWord || next == TokenKind.Macro)
            {
                isDefinition = true;
            }
            entry = EntryStore.AddEntry(name, 0L, EntryKind.None, isDefinition);
            if (entry == null)
            {
                // When AddEntry returns null, LastCreated decides: with none, nothing more happens
                // here; a macro is expanded; any other non-variable is reported; and a variable
                // may take a new value with SET.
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
                token = EngineState.Context.NextToken();

                if (token == TokenKind.Set)
                {
                    EntryStore.LastCreated.Value = EngineState.Context.Evaluate(false);
                    return;
                }

                // Any other use of an existing variable prints only its name.
                Logger.Print(EntryStore.LastCreated.Name);
                return;
            }
            entry.LineNumber = EngineState.Context.LineNumber;
            entry.FileName = EngineState.Context.FileName;
            token = EngineState.Context.NextToken();
            // A colon after the name is optional before every form.
            if (token == TokenKind.Colon)
            {
                token = EngineState.Context.NextToken();
            }
            if (token == TokenKind.Equ || token == TokenKind.Assign)
            {
                // A name starting with '@', '.' or '!' still gets defined after the message.
                if (name.Contains('@') || name.Contains('.') || name.Contains('!'))
                {
                    Logger.Print(string.Format(StringStore.StringTable.GetString453(), name, EntryStore.LastCreated.LineNumber, EntryStore.LastCreated.FileName));
                }
                entry.Value = EngineState.Context.Evaluate(true);
                entry.Kind |= EntryKind.Constant;
                return;
            }
            if (token == TokenKind.Set)
            {
                entry.Value = EngineState.Context.Evaluate(true);
                entry.Kind |= EntryKind.Variable;
                return;
            }
            // Struct fields take the current StructOffset. With StructOffset 4, a byte reserve of 3
            // gives 4 and moves StructOffset to 7. A word reserve of 3 would move it to 10.
            if (token == TokenKind.ReserveByte)
            {
                entry.Value = EngineState.StructOffset;
                entry.Kind |= EntryKind.Field;
                EngineState.StructOffset += (int)(EngineState.Context.Evaluate(true));
                return;
            }
            if (token == TokenKind.ReserveWord)
            {
                entry.Value = EngineState.StructOffset;
                entry.Kind |= EntryKind.Field;
                EngineState.StructOffset += (int)(EngineState.Context.Evaluate(true) << 1);
                return;
            }
            if (token == TokenKind.Macro)
            {
                entry.Kind |= EntryKind.Macro;
                CaptureMacroBody(entry);
                return;
            }
            // Plain label: the token is put back so the rest of the line is assembled. Value holds
            // the logical address, and PagedAddress holds the paged one.
            EngineState.Context.UngetToken();
            entry.Value = EngineState.Address;
            entry.PagedAddress = ConvertAddress(EngineState.MemoryOffset);
            entry.Kind |= EntryKind.Address;
        }

        /// <summary>
        /// Pass 2 handler for a leading identifier. Names were defined in pass 1, so this marks the
        /// entry Referenced, expands macros, keeps SET values current and skips definitions already
        /// handled. An unknown name does nothing here.
        /// </summary>
        public static void ParseLabelReference()
        {
            Entry entry;
            TokenKind token;
            ByteBuffer source = EngineState.Context.Source;
            entry = EntryStore.FindEntry(EngineState.Context.TokenText);
            if (entry != null)
            {
                entry.Kind |= EntryKind.Referenced;
                if ((entry.Kind & EntryKind.Macro) != 0)
                {
                    // For a macro name, a MACRO definition line is skipped through ENDM because
                    // its body was captured in pass 1; any other use is a call, so the read-ahead
                    // is undone and the macro expanded.
                    int offset = EngineState.Context.Offset;
                    source.Position = EngineState.Context.Offset;
                    token = EngineState.Context.NextToken();
                    if (token == TokenKind.Colon)
                    {
                        token = EngineState.Context.NextToken();
                    }
                    if (token == TokenKind.Macro)
                    {
                        while (token != TokenKind.EndMacro)
                        {
                            token = EngineState.Context.NextToken();
                        }
                        return;
                    }
                    EngineState.Context.Offset = offset;
                    source.Position = offset;
                    ExpandMacro(entry);
                    return;
                }
                // A name without '@', '!' or '.' in front that is an address label becomes
                // EntryStore.Prefix.
                if (EngineState.Context.TokenText[0] != '@' && EngineState.Context.TokenText[0] != '!' && EngineState.Context.TokenText[0] != '.')
                {
                    if ((entry.Kind & EntryKind.Address) != 0)
                    {
                        EntryStore.Prefix = entry.Name;
                    }
                }
                token = EngineState.Context.NextToken();
                if (token == TokenKind.Colon)
                {
                    token = EngineState.Context.NextToken();
                }
                // SET is evaluated again in pass 2, so a variable takes its values in source
                // order.
                if (token == TokenKind.Set)
                {
                    entry.Value = EngineState.Context.Evaluate(false);
                    entry.Kind |= EntryKind.Variable;
                    return;
                }
                // EQU, '=' and the reserve forms were handled in pass 1, so the rest of the line
                // is skipped.
                if (token == TokenKind.Assign || token == TokenKind.Equ || token == TokenKind.ReserveByte || token == TokenKind.ReserveWord || token == TokenKind.ReserveBlock)
                {
                    EngineState.Context.SkipToEndOfLine();
                    return;
                }
                // A plain label: the token is put back so the rest of the line is assembled.
                EngineState.Context.UngetToken();
            }
        }

        /// <summary>
        /// A struct starts at StructOffset 0 or at a given start. The expression is read only if it
        /// is on the same line as the keyword, which is checked by peeking.
        /// </summary>
        public static void StartStruct()
        {
            EngineState.StructOffset = 0;
            int line = EngineState.Context.LineNumber;
            EngineState.Context.NextToken();
            EngineState.Context.UngetToken();
            if (line == EngineState.Context.LineNumber)
            {
                EngineState.StructOffset = (int)(EngineState.Context.Evaluate(false));
            }
        }

        /// <summary>
        /// Handles FOR name = start TO end [STEP step]. The entry holds start in Value, end in End
        /// and step in Step, each truncated to 32 bits. PushFrame marks the point NEXT returns to.
        /// </summary>
        public static void ParseFor()
        {
            int line = EngineState.Context.LineNumber;
            TokenReader.NextToken();
            string name = TokenReader.ReadName();
            EntryStore.FindEntry(name);
            if (TokenReader.NextToken() != TokenKind.Assign)
            {
                Logger.Print(StringStore.StringTable.GetString454() + line.ToString());
                return;
            }
            long start = (int)(EngineState.Context.Evaluate(true));
            if (TokenReader.NextToken() != TokenKind.To)
            {
                Logger.Print(StringStore.StringTable.GetString455() + line.ToString());
                return;
            }
            long end = (int)(EngineState.Context.Evaluate(true));
            long step = 1;
            // Without STEP, Offset goes back to the start of the token just read, so it is read
            // again; with STEP, the rest of the line after the step is skipped with NextLine.
            if (TokenReader.NextToken() != TokenKind.Step)
            {
                TokenReader.Offset = TokenReader.TokenStart;
            }
            else
            {
                step = (int)(EngineState.Context.Evaluate(true));
                TokenReader.Offset = TokenReader.TokenStart;
                TokenReader.NextLine();
            }

            // A FOR that AddEntry refuses is reported with the name and line and pushes no frame.
            Entry entry = EntryStore.AddEntry(name, (int)start, EntryKind.Loop | EntryKind.Referenced, true);
            if (entry == null)
            {
                Logger.Print(StringStore.StringTable.GetString456() + name + StringStore.StringTable.GetString457() + line.ToString());
                return;
            }
            entry.End = end;
            entry.Step = step;

            // Example: FOR i = 1 TO 3 pushes Value 1, End 3 and Step 1; NEXT then gives 2 and 3,
            // and 4 ends the loop.
            TokenReader.PushFrame(entry);
        }

        /// <summary>
        /// Closes one FOR iteration. The reader position is saved before PopFrame brings back the
        /// frame that FOR pushed. When the loop ends, the saved position is restored so reading
        /// continues after NEXT; otherwise the frame is pushed again.
        /// </summary>
        public static void ParseNext()
        {
            object item;
            ByteBuffer source = TokenReader.Source;
            int line = TokenReader.LineNumber;
            int offset = TokenReader.Offset;
            string fileName = TokenReader.FileName;
            int column = TokenReader.Column;
            // A result below -1 or a frame without an item means no FOR is open, which is
            // reported.
            if (TokenReader.PopFrame(out item) < -1 || item == null)
            {
                Logger.Print(StringStore.StringTable.GetString458() + EngineState.Context.LineNumber.ToString());
                return;
            }

            Entry entry = (Entry)item;

            long nextValue = entry.Value + entry.Step;
            bool broke = false;
            // A negative step ends below End, and any other step ends above it: Step -1 from 3 to
            // 1 runs 3, 2 and 1 and stops when the value reaches 0.
            if (entry.Step < 0)
            {
                if (nextValue < entry.End)
                {
                    broke = true;
                }
            }
            else
                if (nextValue > entry.End)
                broke = true;

            // Value takes the next value even when the loop ends, just before the entry is
            // removed.
            entry.Value = nextValue;
            if (broke)
            {
                TokenReader.Source = source;
                TokenReader.LineNumber = line;
                TokenReader.Offset = offset;
                TokenReader.FileName = fileName;
                TokenReader.Column = column;

                EntryStore.RemoveEntry(entry.Name);
            }
            else
                TokenReader.PushFrame(entry);
        }

        /// <summary>
        /// Prints the rest of the line to the console: strings as they are, other items as
        /// evaluated numbers, with commas only separating items. Both pass loops call it, so the
        /// text appears once in each pass.
        /// </summary>
        public static void ParsePrint()
        {
            TokenKind token;
            int line = EngineState.Context.LineNumber;
            token = EngineState.Context.NextToken();
            while (line == EngineState.Context.LineNumber)
            {
                if (token == TokenKind.StringLiteral)
                {
                    System.Console.Write(EngineState.Context.TokenText);
                }
                else if (token != TokenKind.Comma)
                {
                    EngineState.Context.UngetToken();
                    int offset = EngineState.Context.Offset;
                    System.Console.Write(EngineState.Context.Evaluate(false));
                    // Evaluate puts back an item that is no expression; it is passed over.
                    if (EngineState.Context.Offset == offset)
                    {
                        EngineState.Context.NextToken();
                    }
                }
                token = EngineState.Context.NextToken();
            }

            // The token from the next line is put back, and a line break ends the output.
            EngineState.Context.UngetToken();
            {
                System.Console.WriteLine();
            }
        }

        /// <summary>
        /// Prints like ParsePrint but only in pass 2; pass 1 just reads past the tokens. A trailing
        /// comma carries the list onto the next line, so "a", followed by 1 on the next line,
        /// prints a1.
        /// </summary>
        public static void ParseDisplay()
        {
            TokenKind token;
            int line = EngineState.Context.LineNumber;
            long value;

            if (EngineState.Pass == 1)
            {
                token = EngineState.Context.NextToken();
                bool sawComma = false;
                // sawComma keeps the loop going across a line break that follows a comma.
                while (line == EngineState.Context.LineNumber || sawComma)
                {
                    if (token == TokenKind.Comma)
                    {
                        sawComma = true;
                    }
                    else
                    {
                        sawComma = false;
                    }
                    token = EngineState.Context.NextToken();
                }

                EngineState.Context.UngetToken();
                return;
            }

            token = EngineState.Context.NextToken();
            bool afterComma = false;
            while (line == EngineState.Context.LineNumber || afterComma)
            {
                if (token == TokenKind.StringLiteral)
                {
                    afterComma = false;
                    System.Console.Write(EngineState.Context.TokenText);
                }
                else if (token == TokenKind.Comma)
                {
                    afterComma = true;
                }
                else
                {
                    afterComma = false;
                    EngineState.Context.UngetToken();
                    int offset = EngineState.Context.Offset;
                    value = EngineState.Context.Evaluate(false);
                    System.Console.Write(value);
                    if (EngineState.Context.Offset == offset)
                    {
                        EngineState.Context.NextToken();
                    }
                }
                token = EngineState.Context.NextToken();
            }
            EngineState.Context.UngetToken();
            {
                System.Console.WriteLine();
            }
        }

        /// <summary>
        /// Skips a branch that is not taken. With allowElse true, an ELSE at this level starts
        /// assembling the else part. Nested conditionals are skipped with allowElse false, so their
        /// ELSEs are ignored. Each ENDIF reached here takes back one IfDepth increment.
        /// </summary>
        public static TokenKind SkipBlock(bool allowElse)
        {
            TokenKind token;
            int line = EngineState.Context.LineNumber;
            while (true)
            {
                token = EngineState.Context.NextToken();
                // An ELSE at this level is assembled with the current pass loop, which should come
                // back at ENDIF; any other token it returns is reported with the line where
                // skipping began.
                if (token == TokenKind.Else && allowElse)
                {
                    token = RunCurrentPass();
                    if (token != TokenKind.EndIf)
                        Logger.Print(StringStore.StringTable.GetString459() + line.ToString());
                    return token;
                }
                // The end of the source inside a skipped block is reported with the line where
                // skipping began.
                if (token == TokenKind.EndOfFile)
                {
                    Logger.Print(StringStore.StringTable.GetString460() + line.ToString());
                    return token;
                }
                if (token == TokenKind.EndIf)
                {
                    EngineState.IfDepth--;
                    return token;
                }
                // A nested conditional raises IfDepth and is skipped whole by a recursive call,
                // whose ENDIF lowers it again.
                if (token == TokenKind.IfDef || token == TokenKind.IfNotDef || token == TokenKind.If)
                {
                    EngineState.IfDepth++;
                    token = SkipBlock(false);
                    if (token != TokenKind.EndIf)
                        Logger.Print(StringStore.StringTable.GetString459() + line.ToString());
                }
            }
        }

        /// <summary>
        /// Runs IFDEF, IFNDEF and IF. The condition decides whether the block after it is assembled
        /// by the current pass loop or skipped by SkipBlock, which may assemble an ELSE part
        /// instead.
        /// </summary>
        public static void ParseConditional(ConditionalKind kind)
        {
            bool skip = false;

            bool condition;
            if (kind < ConditionalKind.Expression) // Defined or NotDefined
            {
                // Any nonzero result counts as true, for both EvaluateDefined and
                // EvaluateCondition.
                if ((int)(EngineState.Context.EvaluateDefined()) == 0)
                {
                    condition = false;
                }
                else
                {
                    condition = true;
                }
            }
            else
            {
                if (EngineState.Context.EvaluateCondition() == 0)
                {
                    condition = false;
                }
                else
                {
                    condition = true;
                }
            }

            // Defined and Expression skip on false, and NotDefined skips on true.
            if (kind == ConditionalKind.Defined || kind == ConditionalKind.Expression)
            {
                if (condition == false)
                {
                    skip = true;
                }
            }
            else if (kind == ConditionalKind.NotDefined)
            {
                if (condition)
                {
                    skip = true;
                }
            }

            // OuterIfDepth keeps the depth outside this IF. The increment is taken back by the
            // matching ENDIF, either in ParseEndIf or in SkipBlock.
            EngineState.OuterIfDepth = EngineState.IfDepth;
            EngineState.IfDepth++;

            if (skip)
            {
                SkipBlock(true);
                return;
            }
            // For the taken branch, the pass loop returns at ELSE, after SkipElse has
            // skipped the else part, or at ENDIF.
            RunCurrentPass();
        }

        /// <summary>
        /// An ENDIF with no open conditional drives IfDepth below zero, which is reported.
        /// </summary>
        public static void ParseEndIf()
        {
            EngineState.IfDepth--;
            if (EngineState.IfDepth < 0)
            {
                Logger.Print(StringStore.StringTable.GetString461());
            }
        }

        /// <summary>
        /// Reached from a pass loop at an ELSE whose IF part was assembled. The else part is
        /// skipped up to its ENDIF, which lowers IfDepth, and the loop then returns.
        /// </summary>
        public static void SkipElse()
        {
            SkipBlock(false);
        }

        /// <summary>
        /// Parses "file", start, length. Pass 2 hands Memory and the two values to
        /// FileCache.WriteSegment without checking the form; pass 1 checks that the name is a
        /// string and both separators are commas, and reports otherwise.
        /// </summary>
        public static void ParseSave()
        {
            string fileName;
            TokenKind nameToken = EngineState.Context.NextToken();
            fileName = EngineState.Context.TokenText;

            TokenKind firstComma = EngineState.Context.NextToken();
            // Both values are evaluated whatever the separator tokens were, so a wrong form still
            // consumes its expressions.
            int start = (int)(EngineState.Context.Evaluate(false));

            TokenKind secondComma = EngineState.Context.NextToken();
            int length = (int)(EngineState.Context.Evaluate(false));

            if (EngineState.Pass == 2)
            {
                FileCache.WriteSegment(fileName, Memory, start, length);
                return;
            }
            else if (nameToken == TokenKind.StringLiteral && firstComma == TokenKind.Comma && secondComma == TokenKind.Comma)
            {
                return;
            }

            Logger.Print(StringStore.StringTable.GetString462());
        }

        /// <summary>
        /// Writes a NextFile from Memory. It derives the bank count from HighestWritten, then fills
        /// in the stack pointer, start address and bank flags before writing.
        /// </summary>
        public static void SaveNextFile(string fileName)
        {
            // No file is written when GetErrorCount is nonzero, which is the same test Main uses to
            // stop.
            if (EngineState.GetErrorCount() > 0)
            {
                return;
            }

            NextFile file = new NextFile();

            // Example: HighestWritten 0xFFFF gives (65535 + 16483) >> 14 = 5, and 0x1FFFF gives 9.
            // Any result below 5 becomes 7, and 48 or more sets RamRequired.
            int bankCount = (EngineState.HighestWritten + 16483) >> 14;
            if (bankCount < 5)
            {
                bankCount = 7;
            }

            file.RamRequired = 0;
            if (bankCount >= 48)
            {
                file.RamRequired = 1;
            }

            file.BankCount = (byte)(bankCount);
            file.StackPointer = (ushort)(EngineState.StackPointer);
            file.ProgramCounter = (ushort)(EngineState.StartAddress);

            // Each of the first bankCount flags is set to 255.
            for (int i = 0; i < bankCount; i++)
            {
                file.BankFlags[i] = 255;
            }
            int length = bankCount * BankSize;
            // WriteFile gets Memory.Data, 16384 and bankCount * 16384; with the default 7 banks
            // that length is 114688.
            file.WriteFile(fileName, Memory.Data, 16384, length);
        }

        /// <summary>
        /// Takes "file", a start address and an optional stack pointer; an omitted stack pointer
        /// keeps the current StackPointer. Pass 1 checks the name and comma, and pass 2 stores both
        /// values and writes.
        /// </summary>
        public static void ParseSaveImage()
        {
            string fileName;
            TokenKind nameToken = EngineState.Context.NextToken();
            fileName = EngineState.Context.TokenText;

            TokenKind comma = EngineState.Context.NextToken();
            int startAddress = (int)(EngineState.Context.Evaluate(false));

            TokenKind separator = EngineState.Context.NextToken();
            int stackPointer = EngineState.StackPointer;
            if (separator != TokenKind.Comma)
            {
                EngineState.Context.UngetToken();
            }
            else
            {
                stackPointer = (int)(EngineState.Context.Evaluate(false));
            }

            if (EngineState.Pass == 2)
            {
                EngineState.StartAddress = startAddress;
                EngineState.StackPointer = stackPointer;
                SaveNextFile(fileName);
                return;
            }
            else if (nameToken == TokenKind.StringLiteral && comma == TokenKind.Comma)
            {
                return;
            }

            Logger.Print(StringStore.StringTable.GetString463());
        }

        /// <summary>
        /// Parses "file", start[, stack pointer] for SaveSnapshotFile. A missing first comma is
        /// reported in every pass; pass 2 stores both values and writes, and pass 1 reports a name
        /// that is not a string.
        /// </summary>
        public static void ParseSaveSnapshot()
        {
            string fileName;
            TokenKind nameToken = TokenReader.NextToken();
            fileName = TokenReader.TokenText;

            TokenKind comma = TokenReader.NextToken();
            if (comma != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString464());
                return;
            }
            long startAddress = TokenReader.Evaluate(false);

            TokenKind separator = TokenReader.NextToken();
            // Without a stack-pointer part, the current StackPointer is kept.
            int stackPointer = EngineState.StackPointer;
            if (separator != TokenKind.Comma)
            {
                TokenReader.UngetToken();
            }
            else
            {
                stackPointer = (int)(TokenReader.Evaluate(false));
            }

            if (EngineState.Pass == 2)
            {
                EngineState.StartAddress = (int)(startAddress);
                EngineState.StackPointer = stackPointer;
                SaveSnapshotFile(fileName);
                return;
            }
            if (nameToken != TokenKind.StringLiteral)
            {
                Logger.Print(StringStore.StringTable.GetString465());
                return;
            }
            if (comma != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString466());
                return;
            }
        }

        public static void SaveSnapshotFile(string fileName)
        {
            // topBank is the 16K bank of the highest written address: 0xFFFF gives 3 and 0x23FFF
            // gives 8. Above 8, nothing is written. Up to 3, 48K are copied from offset 16384. From
            // 4 to 8, HasExtension is set and 128K are copied from the same start.
            int topBank = EngineState.HighestWritten >> 14;
            if (topBank <= 8)
            {
                SnapshotFile snapshot = new SnapshotFile();
                // StartAddress is truncated to 16 bits.
                snapshot.ProgramCounter = (ushort)EngineState.StartAddress;
                snapshot.Border = 2;
                if (topBank <= 3)
                {
                    // The copy starts at Memory offset 16384, so snapshot byte 0 is Memory[16384].
                    for (int i = 0; i < 49152; i++)
                    {
                        snapshot.Buffer[i] = Memory.Data[16384 + i];
                    }
                }
                else
                {
                    snapshot.HasExtension = true;
                    for (int i = 0; i < 131072; i++)
                    {
                        snapshot.Buffer[i] = Memory.Data[16384 + i];
                    }
                }
                snapshot.Save(fileName);
                return;
            }
            Logger.Print(StringStore.StringTable.GetString467());
        }

        /// <summary>
        /// OutputName is replaced, so Main's final output after pass 2 also goes to this name.
        /// Pass 1 only parses.
        /// </summary>
        public static void ParseSaveProgram()
        {
            if (TokenReader.NextToken() != TokenKind.StringLiteral)
            {
                Logger.Print(StringStore.StringTable.GetString468());
                return;
            }
            EngineState.OutputName = TokenReader.TokenText;
            // A missing comma is reported after OutputName has already changed.
            if (TokenReader.NextToken() != TokenKind.Comma)
            {
                Logger.Print(StringStore.StringTable.GetString469());
                return;
            }
            // StartAddress is set in both passes; pass 1 stops here, and pass 2 stores the
            // selected loader blocks and writes the file.
            EngineState.StartAddress = (int)(TokenReader.Evaluate(false));
            if (EngineState.Pass == 1)
            {
                return;
            }
            // Step block: six fixed bytes at 4097 to 4102, then the decimal start digits from 4103
            // on.
            if (EngineState.Step != 0)
            {
                StoreByte(4097, 12);
                StoreByte(4098, 16);
                StoreByte(4099, 10);
                StoreByte(4100, 0);
                StoreByte(4101, 158);
                StoreByte(4102, 32);
                // StartAddress is written as decimal text, so 32768 stores five bytes: '3', '2',
                // '7', '6', '8'.
                string startDigits = EngineState.StartAddress.ToString();
                int digitCount = startDigits.Length;
                for (int i = 0; i < digitCount; i++)
                {
                    StoreByte(4103 + i, (int)startDigits[i]);
                }
            }
            // Level block: six fixed bytes at 2049 to 2054, then the digits from 2055 on;
            // StartAddress 2064 stores '2', '0', '6' and '4' at 2055 to 2058.
            if (EngineState.Level != 0)
            {
                StoreByte(2049, 12);
                StoreByte(2050, 8);
                StoreByte(2051, 214);
                StoreByte(2052, 7);
                StoreByte(2053, 158);
                StoreByte(2054, 32);
                string startDigits = EngineState.StartAddress.ToString();
                int digitCount = startDigits.Length;
                for (int i = 0; i < digitCount; i++)
                {
                    StoreByte(2055 + i, (int)startDigits[i]);
                }
            }
            // Slot block: fifteen fixed bytes at 8193 to 8207 and the digits from 8208 on; 8202
            // and 8203 are rewritten below once the digit count is known.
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

                string startDigits = EngineState.StartAddress.ToString();
                int digitCount = startDigits.Length;
                int address = 8208;
                for (int i = 0; i < digitCount; i++)
                {
                    StoreByte(address++, (int)startDigits[i]);
                }
                // After the digits, address is the address just past them. It is stored
                // little-endian at 8202 and 8203, followed by two zero bytes. With five digits
                // address is 8213 (0x2015), which stores 0x15 and 0x20.
                StoreByte(8202, (address & 255));
                StoreByte(8203, ((address >> 8) & 255));
                StoreByte(address++, 0);
                StoreByte(address++, 0);
            }
            // The loader bytes went through StoreByte, so LowestWritten and HighestWritten include
            // them. Stride 1 puts the start address before the data.
            EngineState.Stride = 1;
            WriteRawFile(EngineState.OutputName);
        }

        /// <summary>
        /// Writes LowestWritten to HighestWritten inclusive. LowestWritten 0x8000 and
        /// HighestWritten 0x80FF give 256 bytes, preceded by 00 80 when Stride is 1. The prefix
        /// keeps only the low 16 bits of LowestWritten.
        /// </summary>
        public static void WriteRawFile(string fileName)
        {
            // If LowestWritten is above HighestWritten, length is 0 and only the optional two-byte
            // prefix is written.
            int length = System.Math.Max(0, EngineState.HighestWritten - EngineState.LowestWritten + 1);
            ushort loadAddress = (ushort)EngineState.LowestWritten;
            int fileSize = length;
            if (EngineState.Stride == 1)
            {
                fileSize += 2;
            }
            byte[] data = new byte[fileSize];
            int position = 0;
            if (EngineState.Stride == 1)
            {
                data[position++] = (byte)(loadAddress & 255);
                data[position++] = (byte)((loadAddress >> 8) & 255);
            }
            int start = EngineState.LowestWritten;
            for (int i = 0; i < length; i++)
            {
                // Bytes come straight from Memory.Data, so any gaps inside the range hold whatever
                // Memory already contained there.
                data[position++] = Memory.Data[start + i];
            }
            try
            {
                System.IO.File.WriteAllBytes(fileName, data);
            }
            catch (System.Exception e)
            {
                // A write failure is reported with the exception message, and Main carries on.
                Logger.Print(StringStore.StringTable.GetString470() + e.Message);
                return;
            }
        }

        public static void ParseCommand()
        {
            string fileName;
            // Each use gets its own source name from CommandCount. Main resets CommandCount before
            // each pass, so the names match between passes.
            string sourceName = StringStore.StringTable.GetString471() + EngineState.CommandCount.ToString();
            int index;
            bool accepted;

            EngineState.CommandCount++;
            accepted = EngineState.Context.Accept('"');
            // Double-quoted form: the text plus a suffix is pushed as source for the pass loop to
            // read next. Then either '#' sets StackPointer or 'K' moves both counters to a bank.
            if (accepted)
            {
                // The double-quoted text is read up to its closing quote and, with a string table
                // suffix added, pushed as a new source before the rest of the line is parsed.
                EngineState.Context.ReadDelimited('"');

                EngineState.Context.TokenText += StringStore.StringTable.GetString472();
                string text = EngineState.Context.TokenText;
                TokenReader.PushText(sourceName, text);

                accepted = EngineState.Context.Accept('#');
                if (accepted)
                {
                    if (!accepted && EngineState.Context.NextToken() != TokenKind.HashSign)
                    {
                        Logger.Print(StringStore.StringTable.GetString473());
                        return;
                    }
                    EngineState.StackPointer = (int)(EngineState.Context.Evaluate(false));
                    return;
                }
                else if (EngineState.Context.Accept('K'))
                {
                    int bank = (int)(EngineState.Context.Evaluate(false));
                    // Bank numbers 0 to 7 are remapped, and any other number is used as it is.
                    // Address becomes bank * 16384 + 16384, so K 0 gives 0xC000, K 2 gives 0x8000
                    // and K 5 gives 0x4000.
                    switch (bank)
                    {
                        case 0:
                            bank = 2;
                            break;
                        case 1:
                            bank = 3;
                            break;
                        case 2:
                            bank = 1;
                            break;
                        case 3:
                            bank = 4;
                            break;
                        case 4:
                            bank = 5;
                            break;
                        case 5:
                            bank = 0;
                            break;
                        case 6:
                            bank = 6;
                            break;
                        case 7:
                            bank = 7;
                            break;
                    }
                    EngineState.PreviousAddress = EngineState.Address;
                    EngineState.Address = bank * 16384 + 16384;
                    // MemoryOffset is set equal to Address here, without reference to the current
                    // bank.
                    EngineState.MemoryOffset = EngineState.Address;
                    return;
                }

                // A command with neither '#' nor 'K' is reported, and the rest of its line is
                // skipped.
                Logger.Print(StringStore.StringTable.GetString474());
                EngineState.Context.SkipToEndOfLine();
                return;
            }

            accepted = EngineState.Context.Accept('\'');
            // Single-quoted form: it requires L "file", address. Pass 2 stores the file's bytes
            // from that address through StoreByte, so Address and MemoryOffset do not move and no
            // label record is made. The pushed text is popped again before returning.
            if (accepted)
            {
                EngineState.Context.ReadDelimited('\'');

                EngineState.Context.TokenText += StringStore.StringTable.GetString475();
                string text = EngineState.Context.TokenText;
                EngineState.Context.PushText(sourceName, text);
                accepted = EngineState.Context.Accept('L');

                if (!accepted)
                {
                    Logger.Print(StringStore.StringTable.GetString476());
                    return;
                }

                if (EngineState.Context.NextToken() != TokenKind.StringLiteral)
                {
                    Logger.Print(StringStore.StringTable.GetString477());
                    return;
                }

                fileName = EngineState.Context.TokenText;

                accepted = EngineState.Context.Accept(',');
                if (!accepted)
                {
                    Logger.Print(StringStore.StringTable.GetString478());
                    return;
                }

                int address = (int)(EngineState.Context.Evaluate(false));
                // The token after the address is read and discarded.
                EngineState.Context.NextToken();

                string path = FileCache.ResolveFilePath(fileName);
                // A resolved path equal to the GetString4 value is reported with the file name.
                if (path == StringStore.StringTable.GetString4())
                {
                    Logger.Print(StringStore.StringTable.GetString479() + fileName);
                    return;
                }

                int size = (int)(FileCache.GetFileSize(path));
                object item;

                if (EngineState.Pass == 2)
                {
                    Package package = FileCache.LoadFile(path);
                    if (package != null)
                    {
                        // Bytes go to StoreByte from address upward, one for each byte of the size
                        // found earlier.
                        for (index = 0; index < size; index++)
                        {
                            StoreByte(address++, (int)(package.Data[index]));
                        }
                    }
                    else
                    {
                        Logger.Print(StringStore.StringTable.GetString479() + fileName);
                    }
                }

                EngineState.Context.PopFrame(out item);

                return;
            }
            // A command in neither quote form is reported, and its line is skipped.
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
            TokenKind token = TokenKind.None;
            while (token != TokenKind.EndOfFile)
            {
                // With TraceAddresses set to 1, a console line with Address and the current line
                // number is printed before each token is read.
                if (EngineState.TraceAddresses == 1)
                {
                    System.Console.WriteLine(string.Format(StringStore.StringTable.GetString481(), EngineState.Address, EngineState.Context.LineNumber));
                }
                token = EngineState.Context.NextToken();

                // The pending label record is captured for every token, so the next emitted byte
                // is tied to this statement's file and line.
                CaptureLabel();
                switch (token)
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
                            // A source that ends pops back to the source that included it; a
                            // result below -1 means the outermost source ended and the pass is
                            // over.
                            if (PopSource() < -1)
                            {
                                return TokenKind.None;
                            }
                            token = TokenKind.None;
                            break;
                        }

                    case TokenKind.EndMacro:
                        {
                            // Pops the expansion frame and restores the depth, ExpansionOffset and
                            // Expansion from the values ExpandMacro saved at this depth.
                            object item;
                            int result = EngineState.Context.PopFrame(out item);
                            MacroDepth--;
                            ExpansionOffset = SavedExpansionOffsets[MacroDepth];
                            EngineState.SetExpansion(EngineState.SavedExpansions[MacroDepth]);
                            if (result < -1)
                            {
                                return TokenKind.None;
                            }
                            token = TokenKind.None;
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

                    case TokenKind.Else:
                        // Returning here hands control back to the ParseConditional that started
                        // this nested loop.
                        SkipElse();
                        return token;

                    case TokenKind.EndIf:
                        ParseEndIf();
                        // A stray ENDIF, reported by ParseEndIf, does not end the source.
                        if (EngineState.IfDepth >= 0)
                        {
                            return token;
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

                    // A colon between statements is passed over.
                    case TokenKind.Colon:
                        continue;

                    default:
                        // Instruction tokens go to every emitter whose flags are set, so more than
                        // one emitter can receive the same token.
                        if (EngineState.Scale != 0 || EngineState.Rank != 0 || EngineState.Tier != 0 || EngineState.Window != 0)
                        {
                            Z80Output.Emit(token);
                        }
                        if (EngineState.Slot != 0)
                        {
                            Mos6502Output.Emit(token);
                        }
                        if (EngineState.Quota != 0)
                        {
                            Z80NOutput.Emit(token);
                        }
                        break;
                }
            }
            return token;
        }

        /// <summary>
        /// Pass 1 loop. Each case must move Address and MemoryOffset by exactly the amount its
        /// RunSecondPass counterpart emits. Otherwise every label after it is off by the difference
        /// in pass 2.
        /// </summary>
        public static TokenKind RunFirstPass()
        {
            TokenKind token = TokenKind.None;
            while (token != TokenKind.EndOfFile)
            {
                token = EngineState.Context.NextToken();
                switch (token)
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
                                return token;
                            }
                            token = TokenKind.None;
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
                            object item;
                            int result = EngineState.Context.PopFrame(out item);
                            MacroDepth--;
                            ExpansionOffset = SavedExpansionOffsets[MacroDepth];
                            EngineState.SetExpansion(EngineState.SavedExpansions[MacroDepth]);
                            // Leaving the outermost expansion clears Expansion outright in this
                            // pass. RunSecondPass only restores the saved value.
                            if (MacroDepth == 0)
                            {
                                EngineState.SetExpansion(0);
                            }
                            if (result < -1)
                            {
                                return TokenKind.None;
                            }
                            token = TokenKind.None;
                            break;
                        }

                    case TokenKind.Hex:
                        {
                            // HEX lines advance by CountHexBytes, the same digit count divided by
                            // 2 that EmitHexBytes stores.
                            int size = CountHexBytes();
                            EngineState.Address += size;
                            EngineState.MemoryOffset += size;
                            break;
                        }

                    case TokenKind.Byte:
                        {
                            // Byte lines advance by CountTextBytes, which matches what
                            // EmitStringBytes stores.
                            int size = CountTextBytes();
                            EngineState.Address += size;
                            EngineState.MemoryOffset += size;
                            break;
                        }

                    case TokenKind.Word:
                        {
                            // Word lines advance by twice the item count, so 1, 2, 3 moves both
                            // counters by 6.
                            int size = CountTextBytes();
                            EngineState.Address += (size << 1);
                            EngineState.MemoryOffset += (size << 1);
                            break;
                        }

                    case TokenKind.Space:
                        {
                            // EmitRepeat stores nothing in pass 1 and leaves the counters to this
                            // caller. In pass 2 it advances them itself, and RunSecondPass ignores
                            // its result.
                            int size = EmitRepeat();
                            EngineState.Address += size;
                            EngineState.MemoryOffset += size;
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
                        return token;

                    case TokenKind.EndIf:
                        ParseEndIf();
                        // A stray ENDIF, reported by ParseEndIf, does not end the source.
                        if (EngineState.IfDepth >= 0)
                        {
                            return token;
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

                    case TokenKind.Unsupported:
                        // Unsupported tokens are reported only in this pass.
                        Logger.Print(StringStore.StringTable.GetString482());
                        break;

                    case TokenKind.Colon:
                        continue;

                    default:
                        if (EngineState.Scale != 0 || EngineState.Rank != 0 || EngineState.Tier != 0 || EngineState.Window != 0)
                        {
                            // token takes the result of Measure, so a measurer can replace the
                            // token. Returning EndOfFile ends this loop.
                            token = Z80Output.Measure(token);
                        }
                        if (EngineState.Slot != 0)
                        {
                            token = Mos6502Output.Measure(token);
                        }
                        if (EngineState.Quota != 0)
                        {
                            token = Z80NOutput.Measure(token);
                        }
                        break;
                }
            }
            return token;
        }

        /// <summary>
        /// Lets a conditional assemble its branch with the loop of the current pass. Pass 1 goes
        /// to RunFirstPass, and any other pass goes to RunSecondPass.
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
        /// Defines a constant from a command-line definition. NAME alone gives 1. NAME=value takes
        /// an optional '-', then an optional '$' for hex, then digits, skipping any other
        /// character: SIZE=$1F gives 31, N=-12 gives -12 and X=1_0 gives 10.
        /// </summary>
        public static void ParseDefine(string definition)
        {
            int index = 0;
            int length = definition.Length;
            while (index < length && definition[index] != '=')
            {
                index++;
            }
            // An empty definition matches neither branch and defines nothing.
            if (index == length && index != 0)
            {
                Entry entry = EntryStore.AddEntry(definition, 1, EntryKind.Constant, false);
                entry.End = 0;
                entry.FileName = StringStore.StringTable.GetString483();
                entry.LineNumber = 0;
            }
            else if (index < length && definition[index] == '=')
            {
                index++;
                string name = definition.Substring(0, index - 1);
                int value = 0;
                bool negative = false;
                if (definition[index] == '-')
                {
                    negative = true;
                    index++;
                }
                int radix = 10;
                if (definition[index] == '$')
                {
                    radix = 16;
                    index++;
                }

                while (index < length)
                {
                    char digit = definition[index];
                    if (digit >= '0' && digit <= '9')
                    {
                        value = value * radix + digit - '0';
                    }
                    else if (digit >= 'A' && digit <= 'F')
                    {
                        // A hex letter without '$' prints a message, and nothing is defined.
                        if (radix != 16)
                        {
                            System.Console.WriteLine(StringStore.StringTable.GetString484());
                            return;
                        }
                        value = value * radix + digit - 'A' + 10;
                    }
                    else if (digit >= 'a' && digit <= 'f')
                    {
                        if (radix != 16)
                        {
                            System.Console.WriteLine(StringStore.StringTable.GetString484());
                            return;
                        }
                        value = value * radix + digit - 'a' + 10;
                    }
                    index++;
                }
                if (negative)
                {
                    value = -value;
                }

                Entry entry = EntryStore.AddEntry(name, value, EntryKind.Constant, false);
                entry.End = 0;
                entry.FileName = StringStore.StringTable.GetString483();
                entry.LineNumber = 0;
            }
        }

        /// <summary>
        /// Scans the arguments. Each one starting with '-' is compared with three option strings
        /// from the string table, one of which takes the following argument as a definition for
        /// ParseDefine; other options are skipped. Any other argument is the source name, and the
        /// argument after it, if present, is the output name.
        /// </summary>
        public static void ParseCommandLine(string[] args)
        {
            int index = 0;
            int count = args.Length;
            while (index < count)
            {
                if (args[index][0] == '-')
                {
                    if (args[index] == StringStore.StringTable.GetString485())
                    {
                        EngineState.WriteSymbolList = 1;
                        EngineState.Version = 3;
                    }
                    if (args[index] == StringStore.StringTable.GetString487())
                    {
                        EngineState.Sequence = 1;
                    }
                    if (args[index] == StringStore.StringTable.GetString488())
                    {
                        index++;
                        ParseDefine(args[index]);
                    }
                    index++;
                }
                else
                {
                    if (index > count)
                    {
                        EngineState.SourceName = StringStore.StringTable.GetString4();
                        EngineState.OutputName = StringStore.StringTable.GetString4();
                        break;
                    }
                    // Without an output name, the output name is the source name plus a string
                    // table suffix; a later source name replaces both.
                    EngineState.SourceName = args[index++];
                    if (index < count)
                    {
                        EngineState.OutputName = args[index++];
                    }
                    else
                    {
                        EngineState.OutputName = EngineState.SourceName;
                        EngineState.OutputName += StringStore.StringTable.GetString489();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole assembly: prints the banner, initializes, parses the arguments, runs pass
        /// 1, stops on errors, resets state, runs pass 2 over a fresh load of the source, stores
        /// loader bytes and writes the output files.
        /// </summary>
        static void Main(string[] args)
        {
            System.Console.WriteLine(StringStore.StringTable.GetString490() + GetVersion() + StringStore.StringTable.GetString491());
            System.Console.WriteLine(StringStore.StringTable.GetString492());

            Initialize();
            // With no arguments, only the usage lines are printed, and the exit code stays as it
            // was.
            if (args.Length < 1)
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
            ParseCommandLine(args);
            // Sequence can be changed by an option and by DEVICE lines; it is saved here after the
            // options and put back before each pass, so both passes start from the command-line
            // value.
            int sequence = EngineState.Sequence;

            Z80Output.Prepare();
            Z80NOutput.Prepare();
            // The same resets run before each pass, so both passes start from Address 0 with Scale
            // set and Slot and Quota clear.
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
            // A source that cannot be loaded sets exit code -1 before any pass runs.
            Package package = FileCache.LoadFile(EngineState.SourceName);
            if (package == null)
            {
                System.Console.WriteLine(StringStore.StringTable.GetString501() + EngineState.SourceName);
                System.Console.WriteLine();
                System.Environment.ExitCode = -1;
                return;
            }

            EngineState.Context.PushSource(package.Key, package.Reader, package.Length(), 0, true);
            // Pass 1 runs with Pass set to 1 through RunFirstPass. It defines every label and
            // advances the counters by instruction and data sizes without storing a byte.
            RunFirstPass();
            // Errors in pass 1 stop the run before pass 2, with exit code -1.
            if (EngineState.GetErrorCount() != 0)
            {
                System.Environment.ExitCode = -1;
                return;
            }

            System.Console.WriteLine(StringStore.StringTable.GetString502());
            EngineState.OverflowReported = false;
            // Banks made in pass 1 are cleared, so ParseBank builds them again in pass 2.
            BankRegistry.ClearBanks();
            EngineState.CommandCount = 0;
            EngineState.Height = 1;
            EngineState.Address = 0;
            EngineState.MemoryOffset = 0;
            EngineState.Mask = 0;
            EngineState.Scale = 1;
            EngineState.Slot = 0;
            EngineState.Quota = 0;
            // Mode goes back to Flat, so a paging device set in pass 1 applies in pass 2 only from
            // its DEVICE line on. Rank, Tier, Window, Active, Stride, Cursor, Step and Level are
            // not reset here and keep their values from the end of pass 1.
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
            // bytes must be guarded by Pass == 2 or be reachable only from RunSecondPass.
            Memory = new ByteBuffer(4194304);

            EngineState.Context.LinesProcessed = 0;
            package = FileCache.LoadFile(EngineState.SourceName);
            // The source is loaded again and pushed as the outermost frame for pass 2.
            EngineState.Context.PushSource(package.Key, package.Reader, package.Length(), 0, true);
            RunSecondPass();

            // Prints the lines processed in pass 2, the error count and NoteCount.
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
            // been assembled and only when StartAddress is not -1.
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
                    string startDigits = EngineState.StartAddress.ToString();
                    int digitCount = startDigits.Length;
                    for (int i = 0; i < digitCount; i++)
                    {
                        StoreByte(4103 + i, (int)startDigits[i]);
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
                    string startDigits = EngineState.StartAddress.ToString();
                    int digitCount = startDigits.Length;
                    for (int i = 0; i < digitCount; i++)
                    {
                        StoreByte(2055 + i, (int)startDigits[i]);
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

                    string startDigits = EngineState.StartAddress.ToString();
                    int digitCount = startDigits.Length;
                    int address = 8208;
                    for (int i = 0; i < digitCount; i++)
                    {
                        StoreByte(address++, (int)startDigits[i]);
                    }
                    StoreByte(8202, (address & 255));
                    StoreByte(8203, ((address >> 8) & 255));
                    StoreByte(address++, 0);
                    StoreByte(address++, 0);
                }
            }

            // Cursor chooses SaveSnapshotFile. Otherwise a raw file is written, with the address
            // prefix when Stride is 1.
            if (EngineState.Cursor != 0)
            {
                SaveSnapshotFile(EngineState.OutputName);
            }
            else
            {
                WriteRawFile(EngineState.OutputName);
            }

            // With the symbol-list option, the entries are saved under the output name with a
            // string table suffix, together with the label records.
            if (EngineState.WriteSymbolList == 1)
            {
                EngineState.Version = 3;
                EntryStore.SaveToFile(EngineState.OutputName, StringStore.StringTable.GetString505(), EngineState.LabelRecords);
            }

            if (EngineState.GetErrorCount() != 0)
            {
                // A nonzero error count sets exit code -1, even if files were already written.
                System.Environment.ExitCode = -1;
            }
        }
    }
}
