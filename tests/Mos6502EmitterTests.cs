using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The 6502 emitter through Driver.Main: one source per group of addressing modes, then the
    /// zero-page rule, the range checks of pass 2 and the operand-form errors.
    /// </summary>
    public class Mos6502EmitterTests
    {
        const string Head = " DEVICE SLOT\n ORG $C000\n";

        static string Hex(string body) => Assembler.Hex(Assembler.Bytes(Head + body));

        /// <summary>
        /// The line number of each error line, and whether pass 2 started.
        /// </summary>
        static string[] ErrorLines(string body, out bool passTwo)
        {
            Assembler.Bytes(Head + body, out var run);
            Assert.Equal(-1, run.ExitCode);
            passTwo = run.Output.Contains(";502");
            return run.Output.Split('\n').Where(l => l.Contains("prog.asm")).Select(l => l.Trim().Split(' ')[2]).ToArray();
        }

        [Fact]
        public void ImpliedAndAccumulatorForms()
        {
            // NOP is the 6502 one; ASL alone and ROR A are the accumulator form.
            Assert.Equal("EA1860000A6A9AEAE8", Hex(" NOP\n CLC\n RTS\n BRK\n ASL\n ROR A\n TXS\n NOP : INX\n"));
        }

        [Fact]
        public void ImmediateAndZeroPageForms()
        {
            Assert.Equal("A9122934E0012430E640D6419520B610",
                Hex(" LDA #$12\n AND #<$1234\n CPX #1\n BIT $30\n INC $40\n DEC $41,X\n STA $20,X\n LDX $10,Y\n"));
        }

        [Fact]
        public void AbsoluteForms()
        {
            // LDA has no zero page,Y form, so $10,Y is absolute; 256 is past zero page.
            Assert.Equal("2034124C00C0CE34129D00C0F93412B910002C0001",
                Hex(" JSR $1234\n JMP $C000\n DEC $1234\n STA $C000,X\n SBC $1234,Y\n LDA $10,Y\n BIT 256\n"));
        }

        [Fact]
        public void IndirectForms()
        {
            Assert.Equal("6CFCFFA1209122", Hex(" JMP ($FFFC)\n LDA ($20,X)\n STA ($22),y\n"));
        }

        [Fact]
        public void RelativeBranchesBackAndForward()
        {
            // Offsets count from the address after the branch: $C000 - $C003 = -3.
            Assert.Equal("CAD0FD9001EA10F8", Hex("back: DEX\n BNE back\n BCC fwd\n NOP\nfwd: BPL back\n"));
        }

        [Fact]
        public void ZeroPageOnlyWhenPassOneKnowsTheValue()
        {
            // A forward reference stays absolute in pass 2 although it turns out to be zero page,
            // so GO keeps its pass 1 address ($C00F); forms with no absolute twin stay zero page.
            Assert.Equal("A580AD1000BE1000961051104C0FC0A5FFAD0001", Hex(
                "early = $80\n LDA early\n LDA later\n LDX later,Y\n STX later,Y\n EOR (later),Y\n JMP go\n" +
                "go: LDA $FF\n LDA $100\nlater = $10\n"));
        }

        [Fact]
        public void RangeErrorsReportedInPassTwo()
        {
            // -128 is the last offset back; a forward target is unknown in pass 1 and not checked.
            string[] lines = ErrorLines("back: DS 126\n BNE back\n BNE back\n BNE far\n STX far,Y\n DS 200\nfar: RTS\n", out bool passTwo);
            Assert.True(passTwo);
            Assert.Equal(new[] { "5", "6", "7" }, lines);
        }

        [Fact]
        public void MissingOperandFormsReportedAndAssemblyGoesOn()
        {
            string[] lines = ErrorLines(" STA #1\n LDX $10,X\n JMP ($10),Y\n LDA\n INX 5\n LDA ($10,Y)\n RTS\n", out bool passTwo);
            Assert.False(passTwo);
            Assert.Equal(new[] { "3", "4", "5", "6", "7", "8" }, lines);
        }
    }
}
