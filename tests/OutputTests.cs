/*
 * Runs sources through the assembler and checks what each device makes of them, then every file
 * the output directives write: raw bytes, label tables, snapshots, next-format images, program
 * files with loaders, and the errors for bad output directives. Each test builds source text, runs
 * it through the Assembler helper and inspects either the returned bytes or a named file read back
 * from the run. Label tables come from the static EntryStore and EngineState, read after the run
 * returns, so each assert sees what the latest run left there. Offsets into snapshot and image
 * files are header length plus address minus 4000h, because their memory starts at 4000h.
 */
using System.Text;
using App;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Devices, the Next target and every output file, run from source through Driver.Main.
    /// </summary>
    public class OutputTests
    {
        /// <summary>
        /// Copies count bytes from offset, for comparing one slice of an output file.
        /// </summary>
        static byte[] At(byte[] data, int offset, int count) => data.Skip(offset).Take(count).ToArray();

        /// <summary>
        /// Reads a little-endian 16-bit word: bytes 00h, 80h at offset give 8000h.
        /// </summary>
        static int Word(byte[] data, int offset) => data[offset] | data[offset + 1] << 8;

        static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>
        /// Assembles prog.asm into prog.bin and returns the run, so a test can read back other
        /// files the source's SAVE-style directives wrote.
        /// </summary>
        static Assembler Run(string source) => new Assembler().File("prog.asm", source).Run("prog.asm", "prog.bin");

        [Theory]
        [InlineData("SCALE")]
        [InlineData("RANK")]
        [InlineData("TIER")]
        [InlineData("WINDOW")]
        [InlineData("ACTIVE")]
        [InlineData("PENDING")]
        [InlineData("NONE")]
        public void Z80DevicesEncodeZ80AndKeepZ80NNamesAsLabels(string device)
        {
            // MUL is only a label here: ld a,1 gives 3E01 and dw mul writes the label's address
            // 6000h low byte first, 0060.
            byte[] bytes = Assembler.Bytes($" device {device}\n org 6000h\nmul: ld a,1\n dw mul\n");
            Assert.Equal("3E010060", Assembler.Hex(bytes));
            // On these devices the paged address equals the plain address.
            Assert.Equal(0x6000, EntryStore.Entries["MUL"].PagedAddress);
        }

        [Fact]
        public void QuotaDeviceAssemblesZ80WithPagedLabelsAndRefusesZ80N()
        {
            byte[] bytes = Assembler.Bytes(" device quota\n org 6000h\nstart: ld a,1\n", out _);
            Assert.Equal("3E01", Assembler.Hex(bytes));
            // The same org 6000h label gets the paged address 16000h under quota, while its bytes
            // stay ordinary Z80.
            Assert.Equal(0x16000, EntryStore.Entries["START"].PagedAddress);

            string[] errors = Assembler.Errors(" device quota\n ldix\n mul\n nextreg 7,a\n", out int code);
            // Skipping the file name and the space after it, 9 characters, leaves "line ;608
            // MNEMONIC", one line per refused Z80N statement.
            Assert.Equal(new[] { "2 ;608 LDIX", "3 ;608 MUL", "4 ;608 NEXTREG" }, errors.Select(e => e.Substring(e.IndexOf("prog.asm") + 9)));
            Assert.Equal(-1, code);
        }

        [Theory]
        [InlineData("SEQUENCE")]
        [InlineData("SIGN")]
        public void SequenceAndSignDevicesEncodeZ80N(string device)
        {
            // Each mnemonic maps to one fixed opcode pair in the expected string; nextreg with a
            // register gives ED92 and the register number, with two values ED91 and both, so
            // nextreg $15,$80 is ED911580.
            byte[] bytes = Assembler.Bytes($" device {device}\n ldix\n ldirx\n lddx\n lddrx\n ldpirx\n ldws\n mul\n swapnib\n outinb\n"
                + " pixeldn\n pixelad\n setae\n mirror a\n test 15\n bsla de,b\n bsra de,b\n bsrl de,b\n bsrf de,b\n brlc de,b\n"
                + " nextreg 7,a\n nextreg $15,$80\n ld a,2\n", out var run);
            Assert.Equal("EDA4EDB4EDACEDBCEDB7EDA5ED30ED23ED90ED93ED94ED95ED24ED270FED28ED29ED2AED2BED2C" + "ED9207ED9115803E02",
                Assembler.Hex(bytes));
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void SwitchingDeviceFamilyLeavesOneEncoder()
        {
            // The later device directive decides the encoding, so both sources assemble nop and ld
            // a,1 to the same plain bytes.
            Assert.Equal("003E01", Assembler.Hex(Assembler.Bytes(" device tier\n device quota\n nop\n ld a,1\n")));
            Assert.Equal("003E01", Assembler.Hex(Assembler.Bytes(" device tier\n device sequence\n nop\n ld a,1\n")));
        }

        [Fact]
        public void EachPassAndRunStartsOnTheDefaultDevice()
        {
            // The nop after the switch to quota sits at 8001h, and dw x writes 8001h as 0180; the
            // output is still raw bytes.
            Assert.Equal("00000180", Assembler.Hex(Assembler.Bytes(" org 8000h\n nop\nx: device quota\n nop\n dw x\n")));
            Assert.Equal("0001", Assembler.Hex(Assembler.Bytes(" nop\n device slot\n db 1\n")));
            // A fresh run with no directive gives just the byte, so no device carries over from
            // the runs before it.
            Assert.Equal("00", Assembler.Hex(Assembler.Bytes(" nop\n")));
            Run(" org 6000h\n nop\n device sequence\n nop\n");
            // The nop before the device directive is recorded at 6000h, the one after it at
            // 16001h.
            Assert.Equal(new[] { 0x6000, 0x16001 }, EngineState.LabelRecords.Records.Select(r => r.Address));
        }

        [Fact]
        public void LabelRecordsHoldPagedAddressLineAndFilePerEmittingStatement()
        {
            Run(" device sequence\n org 6000h\nstart: nop\n db 1,2\nx equ 5\n org 12000h\nbig: nop : ld a,1\n");
            var records = EngineState.LabelRecords.Records;
            Assert.Equal(new[] { (0x16000, 3), (0x16001, 4), (0x6000, 7), (0x6001, 7) }, records.Select(r => (r.Address, r.LineNumber)));
            Assert.All(records, r => Assert.EndsWith("prog.asm", r.FileName));
            // BIG keeps 12000h as its value, while its paged address is 6000h.
            Assert.Equal((0x12000L, 0x6000), (EntryStore.Entries["BIG"].Value, EntryStore.Entries["BIG"].PagedAddress));
        }

        [Fact]
        public void SlotDevicesScan6502NamesAndStoreTheirLoaderAt2001()
        {
            // LD is a label here, not an instruction, and the output begins at 2001h instead of at
            // the org.
            byte[] bytes = Assembler.Bytes(" device anchor = 8448\n org 2100h\nld: db 1,2,3\n", out _);
            Assert.Equal(0x2100, EntryStore.Entries["LD"].Value);
            // The output runs from 2001h through the last data byte at 2102h, 258 bytes.
            Assert.Equal(0x2102 - 0x2001 + 1, bytes.Length);
            Assert.Equal(0x200A, Word(bytes, 0));
            // The device's value, 8448, appears as decimal text inside the loader at offset 15.
            Assert.Equal(Ascii("8448"), At(bytes, 15, 4));
            Assert.Equal("010203", Assembler.Hex(At(bytes, 0x2100 - 0x2001, 3)));
        }

        [Fact]
        public void SaveWritesLengthBytesOfMemoryFromStart()
        {
            // start+1 skips the 3E opcode, so three bytes from 8001h are 01 followed by the first
            // two DB bytes.
            var run = Run(" org 8000h\nstart: ld a,1\n db 1,2,3\n save \"part.bin\", start+1, 3\n");
            Assert.Equal("010102", Assembler.Hex(run.Read("part.bin")));
        }

        [Fact]
        public void SaveSnapshotWrites48KAnd128KSnapshots()
        {
            byte[] sna = Run(" org 8000h\n ld a,1\n savesnapshot \"a.sna\", 8000h, 0FF00h\n").Read("a.sna");
            // A 27-byte header, then 48K of memory from 4000h to FFFFh.
            Assert.Equal(27 + 49152, sna.Length);
            Assert.Equal((0xFEFE, 1, 2), (Word(sna, 23), (int)sna[25], (int)sna[26]));
            // The word at offset 23 is 0FF00h minus 2, and memory at FEFEh holds 8000h, so the
            // start address is put two bytes below the given 0FF00h.
            Assert.Equal(0x8000, Word(sna, 27 + 0xFEFE - 0x4000));
            Assert.Equal("3E01", Assembler.Hex(At(sna, 27 + 0x8000 - 0x4000, 2)));

            sna = Run(" org 8000h\n ld a,1\n org 10000h\n db 7\n savesnapshot \"a.sna\", 8000h, 0FF00h\n").Read("a.sna");
            // A byte at 10000h, past 64K, lengthens the file by four bytes plus 81920, five 16K
            // banks.
            Assert.Equal(27 + 49152 + 4 + 81920, sna.Length);
            Assert.Equal(0xFF00, Word(sna, 23));
            Assert.Equal("3E01", Assembler.Hex(At(sna, 27 + 0x8000 - 0x4000, 2)));
            // The four extra bytes begin with the start address 8000h, and the first extra bank
            // begins with the 7 written at 10000h.
            Assert.Equal("00800000" + "07", Assembler.Hex(At(sna, 27 + 49152, 5)));
        }

        [Fact]
        public void SaveImageWritesNextFileWithBanksFrom4000()
        {
            byte[] nex = Run(" org 8000h\n ld a,1\n saveimage \"a.nex\", 8000h, 0FF00h\n").Read("a.nex");
            // A 512-byte header and seven 16K banks; byte 9 of the header records the bank count.
            Assert.Equal(512 + 7 * 16384, nex.Length);
            Assert.Equal(Ascii("NextV1.0"), At(nex, 0, 8));
            Assert.Equal((7, 0xFF00, 0x8000), ((int)nex[9], Word(nex, 12), Word(nex, 14)));
            Assert.Equal("FFFFFFFFFFFFFF00", Assembler.Hex(At(nex, 18, 8)));
            // Memory starts at 4000h right after the header.
            Assert.Equal("3E01", Assembler.Hex(At(nex, 512 + 0x8000 - 0x4000, 2)));

            nex = Run(" org 1FFFFh\n db 9\n saveimage \"a.nex\", 8000h\n").Read("a.nex");
            // With data at 1FFFFh the file holds nine banks, and the byte sits at 512 + 1FFFFh -
            // 4000h.
            Assert.Equal((512 + 9 * 16384, 9), (nex.Length, (int)nex[9]));
            Assert.Equal(9, nex[512 + 0x1FFFF - 0x4000]);
        }

        [Theory]
        [InlineData("level", 2070, 0x0801, "0C08D6079E20")]
        [InlineData("step", 4200, 0x1001, "0C100A009E20")]
        [InlineData("slot", 8448, 0x2001, "0A200A00FE02203000142014009E20")]
        public void SaveProgramWritesPrgWithTheDevicesLoader(string device, int address, int load, string loader)
        {
            var run = Run($" device {device}\n org {address}\n db 1,2,3\n saveprogram \"a.prg\", {address}\n");
            byte[] prg = run.Read("a.prg");
            // For level: 2 + 2070 + 3 - 2049 (0801h) = 26 bytes, a 2-byte load address and memory
            // from 0801h through the last data byte.
            Assert.Equal(2 + address + 3 - load, prg.Length);
            Assert.Equal(load, Word(prg, 0));
            // The loader bytes are followed by the org written as decimal ASCII.
            string expected = loader + Assembler.Hex(Ascii(address.ToString()));
            Assert.Equal(expected, Assembler.Hex(At(prg, 2, expected.Length / 2)));
            Assert.Equal("010203", Assembler.Hex(At(prg, 2 + address - load, 3)));
        }

        [Fact]
        public void StrideDevicePutsTheLoadAddressBeforeTheBytes()
        {
            // The later stride device replaces cursor; its output is the load address 8000h, low
            // byte first, then the code.
            Assert.Equal("00803E01", Assembler.Hex(Assembler.Bytes(" device cursor\n device stride\n org 8000h\n ld a,1\n")));
        }

        [Fact]
        public void CursorDeviceWritesTheOutputAsSnapshot()
        {
            // The device value gives the start and the stack top, and the output takes the same
            // 48K layout that savesnapshot writes above.
            byte[] sna = Assembler.Bytes(" device cursor = 8000h:0FF00h\n org 8000h\n ld a,1\n");
            Assert.Equal(27 + 49152, sna.Length);
            Assert.Equal(0xFEFE, Word(sna, 23));
            Assert.Equal(0x8000, Word(sna, 27 + 0xFEFE - 0x4000));
            Assert.Equal("3E01", Assembler.Hex(At(sna, 27 + 0x8000 - 0x4000, 2)));
        }

        [Theory]
        [InlineData(" save 100, 3\n", ";462")]
        [InlineData(" save \"a.bin\" 0, 3\n", ";462")]
        [InlineData(" save \"a.bin\", 0\n nop\n", ";462")]
        [InlineData(" savesnapshot 100, 3\n", ";465")]
        [InlineData(" savesnapshot \"a.sna\" 3\n", ";464")]
        [InlineData(" saveimage 100, 3\n", ";463")]
        [InlineData(" saveimage \"a.nex\" 3\n", ";463")]
        [InlineData(" saveprogram 100, 3\n", ";468")]
        [InlineData(" saveprogram \"a.prg\" 3\n", ";469")]
        [InlineData(" org 24000h\n db 7\n savesnapshot \"a.sna\", 8000h, 0FF00h\n", ";467")]
        [InlineData(" org 3FFFFFh\n db 1,2,3\n", ";430")]
        public void BadOutputDirectivesAreReported(string source, string message)
        {
            // Some error line must end in a space and the expected code; other errors may be
            // printed too.
            Assert.Contains(Assembler.Errors(source, out int code), e => e.EndsWith(" " + message));
            Assert.Equal(-1, code);
        }

        [Fact]
        public void SourceWithoutBytesWritesAnEmptyOutput()
        {
            // A source that emits no bytes still succeeds and writes an empty output.
            Assert.Empty(Assembler.Bytes(" org 8000h\nx equ 5\n", out var run));
            Assert.Equal(0, run.ExitCode);
        }
    }
}
