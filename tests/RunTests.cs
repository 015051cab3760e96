/*
 * Runs the assembler with explicit command-line arguments: no arguments, a plain source, a default
 * output name, the symbol list, define and Z80N options, and a missing source file. Each test
 * checks the printed lines, the exit code and the files the run wrote.
 */
using Xunit;

namespace Program.Tests
{
    public class RunTests
    {
        [Fact]
        public void NoArgumentsPrintsBannerAndUsage()
        {
            var run = new Assembler().Run();
            // A trailing carriage return is trimmed so the comparisons hold with either line
            // ending.
            var lines = run.Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.StartsWith(";490", lines[0]);
            Assert.Contains(";493", lines);
            Assert.Contains(";499", lines);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void AssemblesSourceToRawBytesWithSummary()
        {
            byte[] bytes = Assembler.Bytes(" org 8000h\nstart: ld a,5\n jr start\n", out var run);
            // jr start sits at 8002h, so the offset counts from 8004h: 8000h - 8004h = -4, written
            // FC.
            Assert.Equal("3E0518FC", Assembler.Hex(bytes));
            // The first figure after ;503 matches the source's three lines.
            Assert.Contains(";503 3 0 0", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void OutputNameDefaultsToSourceNameWithSuffix()
        {
            var run = new Assembler().File("prog.asm", " db 7\n").Run("prog.asm");
            // With no output argument the output is named after the source, followed by ;489.
            Assert.Equal(new byte[] { 7 }, run.Read("prog.asm;489"));
        }

        [Fact]
        public void SymbolListOptionWritesEntriesAndPagedLabelRecords()
        {
            const string source = " device quota\n org $6000\nstart: nop\nnext1: ld a,1\n";
            var run = new Assembler().File("q.asm", source).Run("q.asm", "q.bin", "-485");
            string[] lines = File.ReadAllLines(run.PathOf("q.bin;505"));
            Assert.Contains(";518 24577 90113 -1 NEXT1", lines);
            Assert.Contains(";515 90113 4 0", lines);
            run = new Assembler().File("q.asm", source).Run("q.asm", "q.bin");
            // Without -485 no symbol list file appears.
            Assert.False(File.Exists(run.PathOf("q.bin;505")));
        }

        [Fact]
        public void DefineOptionsTakeNameDecimalHexAndNegativeValuesAndRefuseLettersWithoutHex()
        {
            const string source = " ifdef FLAG\n db COUNT, HX, NEG & $ff\n else\n db 0\n endif\n";
            var run = new Assembler().File("d.asm", source)
                .Run("d.asm", "d.bin", "-488", "FLAG", "-488", "COUNT=5", "-488", "HX=$1F", "-488", "NEG=-3");
            // COUNT is decimal, HX is $ hex, and NEG & $ff turns -3 into FD.
            Assert.Equal("051FFD", Assembler.Hex(run.Read("d.bin")));
            run = new Assembler().File("d.asm", source).Run("d.asm", "d.bin", "-488", "BAD=1A");
            Assert.Contains(run.Output.Split('\n'), l => l.StartsWith(";484"));
            // With the bad define rejected FLAG stays undefined and the else branch writes 00; the
            // output is still written.
            Assert.Equal("00", Assembler.Hex(run.Read("d.bin")));
        }

        [Fact]
        public void Z80NOptionLetsQuotaTakeZ80NInstructions()
        {
            var run = new Assembler().File("prog.asm", " device quota\n org $8000\n ldix\n ld a,1\n").Run("prog.asm", "prog.bin", "-487");
            Assert.Equal("EDA43E01", Assembler.Hex(run.Read("prog.bin")));
        }

        [Fact]
        public void MissingSourceIsReported()
        {
            var run = new Assembler().Run("none.asm", "x.bin");
            Assert.Contains(";501", run.Output);
            Assert.Equal(-1, run.ExitCode);
            Assert.False(File.Exists(run.PathOf("x.bin")));
        }
    }
}
