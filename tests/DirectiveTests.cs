using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each source-structure directive run from a source file through Driver.Main: the bytes at
    /// their addresses (labels after a directive show that pass 1 measured what pass 2 stored),
    /// then the error paths, each reported once while the lines after it are still read.
    /// </summary>
    public class DirectiveTests
    {
        static readonly byte[] Data = { 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 };

        static string Hex(Assembler run, string name = "prog.bin")
        {
            Assert.Equal(0, run.ExitCode);
            return Assembler.Hex(run.Read(name));
        }

        [Fact]
        public void IncludeAssemblesNestedFilesInPlace()
        {
            var run = new Assembler()
                .File("a.asm", " db 2\n include \"b.asm\"\n db 3\n")
                .File("b.asm", "inner: dw inner")
                .File("prog.asm", " org 8000h\n db 1\n include \"a.asm\"\n db 4\nfin: dw fin\n")
                .Run("prog.asm", "prog.bin");
            Assert.Equal("0102028003040680", Hex(run));
        }

        [Fact]
        public void IncludeBinaryTakesRangesAndIncludeProgramSkipsLoadAddress()
        {
            var run = new Assembler().File("data.bin", Data).File("prog.asm",
                " org 8000h\n incbin \"data.bin\"\n incbin \"data.bin\", 5\n incbin \"data.bin\", 2, 3\n" +
                " includeprogram \"data.bin\"\nfin: dw fin\n").Run("prog.asm", "prog.bin");
            Assert.Equal("1011121314151617" + "151617" + "121314" + "121314151617" + "1480", Hex(run));
        }

        [Fact]
        public void MacroSubstitutesArgumentsWithQuotesProtectingCommasAndSpaces()
        {
            Assembler.Bytes(" org 8000h\nsel macro\n db \\0, \\9, \\A, \\f\n endm\n" +
                "two macro\n db \\0, \\1\n endm\n" +
                " sel 0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15\n two '\"a, b\"', 2 + 3\nfin: dw fin\n", out var run);
            Assert.Equal("00090A0F" + "612C206205" + "0980", Hex(run));
        }

        [Fact]
        public void MacroLabelsAreLocalToEachExpansionAndMacrosNest()
        {
            // Each expansion has its own @o and @i; after an inner ENDM the outer one's @o is
            // found again, and after the outer ENDM the global label's @o.
            Assembler.Bytes(" org 8000h\ninner macro\n@i: db @i&255, \\0\n endm\n" +
                "outer macro\n@o: inner \\0\n inner \\1\n jr @o\n endm\n" +
                "start:\n@o: outer 1, 2\n outer 3, 4\n jr @o\n", out var run);
            Assert.Equal("0001020218FA" + "0603080418FA" + "18F2", Hex(run));
        }

        [Fact]
        public void ConditionalsNestWithElseInBothPasses()
        {
            Assembler.Bytes(" org 8000h\nyes equ 1\n ifdef yes\n db 1\n ifndef nope\n if yes = 2\n db 0eeh\n" +
                " else\n db 2\n endif\n else\n db 0eeh\n endif\n else\n db 0eeh\n if 1\n db 0eeh\n endif\n" +
                " endif\n ifndef yes\n db 0eeh\n else\n db 3\n endif\nfin: dw fin\n", out var run);
            Assert.Equal("0102030380", Hex(run));
        }

        [Fact]
        public void ForRunsBodyPerValueWithNegativeStepAndNesting()
        {
            Assembler.Bytes(" org 8000h\n for up = 1 to 3\n db up\n next\n" +
                " for down = 10 to 4 step -3\n db down\n next\n" +
                " for row = 0 to 1\n for col = 5 to 6\n db row*16+col\n next\n next\nfin: dw fin\n", out var run);
            Assert.Equal("010203" + "0A0704" + "05061516" + "0A80", Hex(run));
        }

        [Fact]
        public void PrintWritesInBothPassesAndDisplayInPassTwo()
        {
            // A comma at the end of a DISPLAY line continues the list on the next line.
            Assembler.Bytes("val equ 42\n print \"v=\", val, \" w=\", val+1\n display \"d=\", val*2,\n   \" e\"\n db 1\n", out var run);
            var lines = run.Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Equal(2, lines.Count(l => l == "v=42 w=43"));
            Assert.Equal(1, lines.Count(l => l == "d=84 e"));
            Assert.Equal("01", Hex(run));
            // On a last line with no line break, the list still ends.
            Assert.Equal("01", Assembler.Hex(Assembler.Bytes(" db 1\n print 5")));
        }

        [Fact]
        public void LocalLabelsAreKeptUnderTheLastGlobalLabel()
        {
            // The FOR variable is no global label: @a after it is still first's.
            Assembler.Bytes(" org 8000h\nfirst:\n@a: db @a&255\n.b: db .b&255\n!c: dw !c\n" +
                " for nn = 1 to 1\n next\n jr @a\nsecond:\n@a: db @a&255\n dw first.b, first!c\n", out var run);
            Assert.Equal("0001028018FA" + "06" + "01800280", Hex(run));
        }

        [Fact]
        public void StructFieldsTakeOffsetsFromTheStart()
        {
            Assembler.Bytes(" org 8000h\n struct 4\nfa rb 2\nfb rw 3\nfc rb 1\n ends\n struct\nga rb 1\n ends\n db fa, fb, fc, ga\n", out var run);
            Assert.Equal("04060C00", Hex(run));
        }

        [Fact]
        public void OrgDispAndAlignMoveTheCounters()
        {
            Assembler.Bytes(" org 8000h\n db 1\n align 4\n db 2\n align 1\n disp 9000h\nhere: dw here\n org 8010h\n dw $\n", out var run);
            Assert.Equal("01000000020090" + new string('0', 18) + "1080", Hex(run));
        }

        [Fact]
        public void BankDefinesByAddressOrPageAndSelectsWithOrgInside()
        {
            var run = new Assembler().File("prog.asm",
                " org 8000h\n db 1\n bank one, 10000h, 0C000h\n bank two, 3:100h, 0C000h\n" +
                " bank one\n db 2\n org 0C010h\nlbl: dw lbl\n bank two\n dw $\n bank one\n db 3\n" +
                " save \"one.bin\", 10000h, 13h\n save \"two.bin\", 12100h, 2\n").Run("prog.asm", "prog.bin");
            Assert.Equal("02" + new string('0', 30) + "10C003", Hex(run, "one.bin"));
            Assert.Equal("00C0", Hex(run, "two.bin"));
        }

        [Fact]
        public void CommandSetsStackValueMovesToBankAndLoadsFile()
        {
            var run = new Assembler().File("load.bin", new byte[] { 0xAA, 0xBB, 0xCC }).File("prog.asm",
                " org 8000h\n db 1\n command \"#1234h\"\n command 'L \"load.bin\", 8008h'\n db 2\n" +
                " command \"K 3\"\nhere: dw here\n" +
                " save \"low.bin\", 8000h, 0Bh\n save \"k.bin\", 14000h, 2\n saveimage \"img.nex\", 8000h\n")
                .Run("prog.asm", "prog.bin");
            Assert.Equal("0102000000000000AABBCC", Hex(run, "low.bin"));
            Assert.Equal("0040", Hex(run, "k.bin"));
            Assert.Equal("3412", Assembler.Hex(run.Read("img.nex")[12..14]));
        }

        [Theory]
        // An include that does not load, at the top and inside an included file.
        [InlineData(" org 8000h\n include \"inc.asm\"\n include \"none.asm\"\n align 3\n",
            " db 1\n include \"gone.asm\"\n align 5\n", new[] {
            ";427 inc.asm 2 ;436gone.asm;437 prog.asm 2", ";427 inc.asm 3 ;432 prog.asm 2",
            ";428 prog.asm 3 ;436none.asm;437", ";428 prog.asm 4 ;432" })]
        // An INCBIN range past the file's end: by length, then by offset alone.
        [InlineData(" org 8000h\n incbin \"data.bin\", 6, 3\n align 3\n incbin \"data.bin\", 10", null, new[] {
            ";428 prog.asm 2 ;440data.bin;441", ";428 prog.asm 3 ;432", ";428 prog.asm 5 ;442data.bin;441" })]
        // A macro with no ENDM in an included file; the including file goes on.
        [InlineData(" org 8000h\n include \"inc.asm\"\n align 3\n", "mac macro\n db 1\n", new[] {
            ";427 inc.asm 3 ;446 prog.asm 2", ";428 prog.asm 3 ;432" })]
        [InlineData(" org 8000h\n endif\n align 3\n", null, new[] {
            ";428 prog.asm 2 ;461", ";428 prog.asm 3 ;432" })]
        [InlineData(" org 8000h\n endm\n align 3\n", null, new[] {
            ";428 prog.asm 2 ENDM without MACRO", ";428 prog.asm 3 ;432" })]
        // PRINT (pass 1) and DISPLAY (pass 2) pass over an item that is no expression.
        [InlineData(" print a, 2\n align 3\n", null, new[] { ";428 prog.asm 1 expression expected", ";428 prog.asm 2 ;432" })]
        [InlineData(" display a, 2\n nop\n", null, new[] { ";428 prog.asm 1 expression expected" })]
        // NEXT with no FOR, at the top and inside an included file (which still runs to its end).
        [InlineData(" org 8000h\n next\n include \"inc.asm\"\n align 3\n", " next\n align 5\n", new[] {
            ";428 prog.asm 2 ;4582", ";427 inc.asm 1 ;4581 prog.asm 3", ";427 inc.asm 2 ;432 prog.asm 3",
            ";428 prog.asm 4 ;432" })]
        [InlineData(" org 8000h\n align 3\n align 0\n db 1\n align 48\n", null, new[] {
            ";428 prog.asm 2 ;432", ";428 prog.asm 3 ;432", ";428 prog.asm 5 ;432" })]
        // A local label in a macro expanded before any global label.
        [InlineData("wait macro\n.l djnz .l\n endm\n wait\n", null, new[] {
            ";427 ;450WAIT;441 1 ;512 .L 1 ;450WAIT;441 prog.asm 4" })]
        public void ErrorsAreReportedOnceAndAssemblyGoesOn(string source, string include, string[] expected)
        {
            var run = new Assembler().File("data.bin", Data).File("prog.asm", source);
            if (include != null)
            {
                run.File("inc.asm", include);
            }
            run.Run("prog.asm", "prog.bin");
            string dir = run.Dir + Path.DirectorySeparatorChar;
            var messages = run.Output.Split('\n').Select(l => l.Trim().Replace(dir, ""))
                .Where(l => l.StartsWith(";427 ") || l.StartsWith(";428 ")).ToArray();
            Assert.Equal(expected, messages);
            Assert.Equal(-1, run.ExitCode);
        }
    }
}
