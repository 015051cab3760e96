using Xunit;

namespace Program.Tests
{
    public class RunTests
    {
        [Fact]
        public void NoArgumentsPrintsBannerAndUsage()
        {
            var run = new Assembler().Run();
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
            Assert.Equal("3E0518FC", Assembler.Hex(bytes));
            Assert.Contains(";503 3 0 0", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void OutputNameDefaultsToSourceNameWithSuffix()
        {
            var run = new Assembler().File("prog.asm", " db 7\n").Run("prog.asm");
            Assert.Equal(new byte[] { 7 }, run.Read("prog.asm;489"));
        }

        [Fact]
        public void DefinesTakeDecimalHexAndNegativeValuesAndRefuseLettersWithoutHex()
        {
            // The define option's name is hidden, so the rules are driven after a run has set up.
            new Assembler().File("prog.asm", " nop\n").Run("prog.asm", "prog.bin");
            foreach (string define in new[] { "X=$1F", "Y=-$10", "Z", "W=12", "Q=1A" })
            {
                App.Driver.ParseDefine(define);
            }
            Assert.Equal(new long[] { 31, -16, 1, 12 }, new[] { "X", "Y", "Z", "W" }.Select(n => App.EntryStore.FindEntry(n).Value));
            Assert.Null(App.EntryStore.FindEntry("Q"));
        }

        [Fact]
        public void SymbolListHoldsEntriesAndLabelRecords()
        {
            var run = new Assembler().File("prog.asm", " org 8000h\nstart: nop\n").Run("prog.asm", "prog.bin");
            App.EntryStore.SaveToFile(run.Dir + "/", "syms", App.EngineState.Config);
            string text = File.ReadAllText(run.PathOf("syms"));
            Assert.Contains(";518 32768 32768 -1 START", text);
            Assert.Contains(";515 32768 2 0", text);
        }

        [Fact]
        public void MissingSourceIsReported()
        {
            var run = new Assembler().Run("none.asm", "x.bin");
            Assert.Contains(";501", run.Output);
            Assert.False(File.Exists(run.PathOf("x.bin")));
        }
    }
}
