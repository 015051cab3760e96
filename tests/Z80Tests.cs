/*
 * Generates Z80 source, assembles it and compares the output hex with the expected opcodes, one
 * test per instruction group, then checks that bad operands and out-of-range branches give error
 * lines and a failed run. Each expands one pattern over a list of operands, Code assembles the
 * text and demands no lines naming the source and exit code 0, and the expected string holds each
 * statement's bytes in source order. The error tests pass printed lines through Short so they
 * compare line numbers and codes rather than full messages.
 */
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Every Z80 form the encoder knows, assembled through Driver.Main and checked byte for byte
    /// against the Z80 opcode tables, then the error paths.
    /// </summary>
    public class Z80Tests
    {
        // One statement per line: " " + pattern with # replaced by each space-separated item.
        static string Each(string pattern, string items) =>
            string.Concat(items.Split(' ').Select(i => " " + pattern.Replace("#", i) + "\n"));

        /// <summary>
        /// Returns the hex of a clean assembly; any printed line naming prog.asm fails the test, so
        /// it serves only sources meant to have no errors.
        /// </summary>
        static string Code(string source)
        {
            byte[] bytes = Assembler.Bytes(source, out var run);
            Assert.Empty(Short(run.Output.Split('\n')));
            Assert.Equal(0, run.ExitCode);
            return Assembler.Hex(bytes);
        }

        // The printed lines naming the source, from the file name on ("prog.asm 3 ;529").
        static string[] Short(IEnumerable<string> lines) => lines.Where(l => l.Contains("prog.asm"))
            .Select(l => l.Substring(l.IndexOf("prog.asm")).Trim()).ToArray();

        [Fact]
        public void LoadsEncodeEveryRegisterMemoryAndImmediateForm()
        {
            // ld a,r gives ED5F, ld a,(ix+5) DD7E05 and ld a,(iy-3) FD7EFD, the displacement
            // stored as a signed byte.
            string src = Each("ld a,#", "a b c d e h l r i ixl ixh iyl iyh (bc) (de) (hl) (ix+5) (iy-3) 12h (1234h)");
            foreach (string r in "b c d e".Split(' '))
                src += Each("ld " + r + ",#", "a b c d e h l ixl ixh iyl iyh (hl) (ix+1) (iy-2) 3");
            // Index-half loads take the DD or FD prefix on the h or l opcode, so ld ixl,b is DD68;
            // ld (ix-1),88h is DD36FF88, displacement before the immediate.
            src += Each("ld h,#", "a b c d e h l (hl) (ix+1) (iy-2) 3") + Each("ld l,#", "a b c d e h l (hl) (ix+1) (iy-2) 3")
                + Each("ld #,a", "r i") + Each("ld #,a", "ixl ixh iyl iyh")
                + Each("ld ixl,#", "b c d e ixl ixh 9") + Each("ld ixh,#", "b c d e ixl ixh 9")
                + Each("ld iyl,#", "b c d e iyl iyh 9") + Each("ld iyh,#", "b c d e iyl iyh 9")
                + Each("ld #,1234h", "bc de hl ix iy sp") + Each("ld #,(1234h)", "bc de hl ix iy sp")
                + Each("ld sp,#", "hl ix iy") + Each("ld #,a", "(bc) (de)")
                + Each("ld (hl),#", "a b c d e h l 99h") + Each("ld (ix-1),#", "a b c d e h l 88h")
                + Each("ld (iy+7),#", "a b c d e h l 77h") + Each("ld (2345h),#", "a bc de hl ix iy sp");
            Assert.Equal(
                "7F78797A7B7C7DED5FED57DD7DDD7CFD7DFD7C0A1A7EDD7E05FD7EFD3E123A341247404142434445DD45DD44FD45FD44" +
                "46DD4601FD46FE06034F48494A4B4C4DDD4DDD4CFD4DFD4C4EDD4E01FD4EFE0E0357505152535455DD55DD54FD55FD54" +
                "56DD5601FD56FE16035F58595A5B5C5DDD5DDD5CFD5DFD5C5EDD5E01FD5EFE1E036760616263646566DD6601FD66FE26" +
                "036F68696A6B6C6D6EDD6E01FD6EFE2E03ED4FED47DD6FDD67FD6FFD67DD68DD69DD6ADD6BDD6DDD6CDD2E09DD60DD61" +
                "DD62DD63DD65DD64DD2609FD68FD69FD6AFD6BFD6DFD6CFD2E09FD60FD61FD62FD63FD65FD64FD260901341211341221" +
                "3412DD213412FD213412313412ED4B3412ED5B34122A3412DD2A3412FD2A3412ED7B3412F9DDF9FDF902127770717273" +
                "74753699DD77FFDD70FFDD71FFDD72FFDD73FFDD74FFDD75FFDD36FF88FD7707FD7007FD7107FD7207FD7307FD7407FD" +
                "7507FD360777324523ED434523ED534523224523DD224523FD224523ED734523",
                Code(src));
        }

        [Fact]
        public void ArithmeticAndLogicEncodeEveryOperandForm()
        {
            // Registers, index halves, memory forms and then an immediate, so each of the eight
            // groups ends with its immediate opcode, as add a,10h gives C610.
            const string ops = "a b c d e h l ixl ixh iyl iyh (hl) (ix+1) (iy-1) 10h";
            // "# 20h" writes add, adc and sbc without the A operand, and they encode as the
            // two-operand form: C620, CE20, DE20.
            string src = Each("add a,#", ops) + Each("adc a,#", ops) + Each("sub #", ops) + Each("sbc a,#", ops)
                + Each("and #", ops) + Each("xor #", ops) + Each("or #", ops) + Each("cp #", ops)
                + Each("# 20h", "add adc sbc") + Each("add hl,#", "bc de hl sp") + Each("add ix,#", "bc de ix sp")
                + Each("add iy,#", "bc de iy sp") + Each("adc hl,#", "bc de hl sp") + Each("sbc hl,#", "bc de hl sp");
            Assert.Equal(
                "87808182838485DD85DD84FD85FD8486DD8601FD86FFC6108F88898A8B8C8DDD8DDD8CFD8DFD8C8EDD8E01FD8EFFCE10" +
                "97909192939495DD95DD94FD95FD9496DD9601FD96FFD6109F98999A9B9C9DDD9DDD9CFD9DFD9C9EDD9E01FD9EFFDE10" +
                "A7A0A1A2A3A4A5DDA5DDA4FDA5FDA4A6DDA601FDA6FFE610AFA8A9AAABACADDDADDDACFDADFDACAEDDAE01FDAEFFEE10" +
                "B7B0B1B2B3B4B5DDB5DDB4FDB5FDB4B6DDB601FDB6FFF610BFB8B9BABBBCBDDDBDDDBCFDBDFDBCBEDDBE01FDBEFFFE10" +
                "C620CE20DE2009192939DD09DD19DD29DD39FD09FD19FD29FD39ED4AED5AED6AED7AED42ED52ED62ED72",
                Code(src));
        }

        [Fact]
        public void IncDecPushPopAndExchangeEncodeEveryForm()
        {
            // The 16-bit registers fall between the 8-bit and the memory forms: inc bc is 03, inc
            // ix DD23, inc (iy-2) FD34FE.
            const string ops = "a b c d e h l ixl ixh iyl iyh bc de hl ix iy sp (hl) (ix+1) (iy-2)";
            string src = Each("inc #", ops) + Each("dec #", ops) + Each("push #", "af bc de hl ix iy")
                + Each("pop #", "af bc de hl ix iy") + Each("ex #", "af,af' de,hl (sp),hl (sp),ix (sp),iy");
            Assert.Equal(
                "3C040C141C242CDD2CDD24FD2CFD24031323DD23FD233334DD3401FD34FE3D050D151D252DDD2DDD25FD2DFD250B1B2B" +
                "DD2BFD2B3B35DD3501FD35FEF5C5D5E5DDE5FDE5F1C1D1E1DDE1FDE108EBE3DDE3FDE3",
                Code(src));
        }

        [Fact]
        public void JumpsCallsReturnsAndRelativeBranchesReachLabelsBeforeAndAfter()
        {
            // fwd closes the source at 805Fh, so jp fwd is C35F80 and call back CD0080; the
            // conditional forms step the opcode by 8 per condition, C2 to FA.
            string src = " org 8000h\nback: nop\n jp fwd\n call back\n" + Each("jp #,fwd", "nz z nc c po pe p m")
                + Each("call #,back", "nz z nc c po pe p m") + Each("jp #", "(hl) (ix) (iy)")
                + Each("ret #", "nz z nc c po pe p m") + " ret\n reti\n retn\n" + Each("rst #", "0 8 10h 18h 20h 28h 30h 38h")
                + " djnz fwd\n" + Each("jr #", "back nz,fwd z,back nc,fwd c,back") + " djnz back\nfwd: nop\n";
            // djnz fwd sits at 8051h and counts from 8053h: 805Fh - 8053h = 0C; jr back at 8053h
            // counts from 8055h: -55h, written AB.
            Assert.Equal(
                "00C35F80CD0080C25F80CA5F80D25F80DA5F80E25F80EA5F80F25F80FA5F80C40080CC0080D40080DC0080E40080EC00" +
                "80F40080FC0080E9DDE9FDE9C0C8D0D8E0E8F0F8C9ED4DED45C7CFD7DFE7EFF7FF100C18AB200828A7300438A310A100",
                Code(src));
            // '$', the current address, as a target.
            Assert.Equal("18FEC30580CD0580200010FE", Code(" org $8000\n jr $\n jp $+3\n call $\n jr nz,$+2\n djnz $\n"));
        }

        [Fact]
        public void ShiftsRotatesAndBitOpsEncodeRegistersHlAndIndexedForms()
        {
            string src = "";
            // Eight shift ops over ten operands fill CB00 to CB3F, with sll placed between sla and
            // sra at CB30.
            foreach (string op in "rlc rrc rl rr sla sll sra srl".Split(' '))
                src += Each(op + " #", "a b c d e h l (hl) (ix+3) (iy-3)");
            // Indexed bit ops put the displacement before the final opcode: bit 0,(ix+4) is
            // DDCB0446, and (ix+0) keeps a zero displacement byte.
            foreach (string op in "bit res set".Split(' '))
                src += Each(op + " #", "0,a 1,b 2,c 3,d 4,e 5,h 6,l 7,(hl) 0,(ix+4) 7,(iy-4) 3,(ix+0)");
            Assert.Equal(
                "CB07CB00CB01CB02CB03CB04CB05CB06DDCB0306FDCBFD06CB0FCB08CB09CB0ACB0BCB0CCB0DCB0EDDCB030EFDCBFD0E" +
                "CB17CB10CB11CB12CB13CB14CB15CB16DDCB0316FDCBFD16CB1FCB18CB19CB1ACB1BCB1CCB1DCB1EDDCB031EFDCBFD1E" +
                "CB27CB20CB21CB22CB23CB24CB25CB26DDCB0326FDCBFD26CB37CB30CB31CB32CB33CB34CB35CB36DDCB0336FDCBFD36" +
                "CB2FCB28CB29CB2ACB2BCB2CCB2DCB2EDDCB032EFDCBFD2ECB3FCB38CB39CB3ACB3BCB3CCB3DCB3EDDCB033EFDCBFD3E" +
                "CB47CB48CB51CB5ACB63CB6CCB75CB7EDDCB0446FDCBFC7EDDCB005ECB87CB88CB91CB9ACBA3CBACCBB5CBBEDDCB0486" +
                "FDCBFCBEDDCB009ECBC7CBC8CBD1CBDACBE3CBECCBF5CBFEDDCB04C6FDCBFCFEDDCB00DE",
                Code(src));
        }

        [Fact]
        public void FixedBlockIoAndInterruptModeOpcodesEncode()
        {
            // Fixed opcodes take one or two bytes; in a,(0FEh) and out (0FEh),a carry the port as
            // a byte, DBFE and D3FE.
            string src = Each("#", "nop halt di ei exx daa cpl neg scf ccf rlca rrca rla rra rld rrd")
                + Each("#", "ldi ldir ldd lddr cpi cpir cpd cpdr ini inir ind indr outi otir outd otdr")
                + Each("im #", "0 1 2") + Each("in #,(c)", "a b c d e h l") + " in a,(0FEh)\n"
                + Each("out (c),#", "a b c d e h l") + " out (0FEh),a\n";
            Assert.Equal(
                "0076F3FBD9272FED44373F070F171FED6FED67EDA0EDB0EDA8EDB8EDA1EDB1EDA9EDB9EDA2EDB2EDAAEDBAEDA3EDB3ED" +
                "ABEDBBED46ED56ED5EED78ED40ED48ED50ED58ED60ED68DBFEED79ED41ED49ED51ED59ED61ED69D3FE",
                Code(src));
        }

        [Fact]
        public void DataDirectivesWithEquSetAndOrgWriteExactBytesAndSummary()
        {
            // cnt set rebinds cnt, so db cnt writes 2 and ld a,cnt gives 3E02; later is used by dw
            // before its definition at 120h and still writes 2001.
            byte[] bytes = Assembler.Bytes(
                "size equ 3\nval = 40h\ncnt set 1\n org 100h\nstart: db 1, \"AB\", 'c', val, cnt, size*2\n" +
                "cnt set cnt+1\n dw 1234h, start, later, -1\n db cnt\n ds size\n ds 2, 0EEh\n hex \"0102aBfF\"\n hex 0A0B\n" +
                " org 120h\nlater: ld a,cnt\n ld hl,later\n", out var run);
            // 100h: DB, DW, DB, DS 3, DS 2 with fill, HEX quoted and bare; zeros up to the second ORG
            // at 120h.
            Assert.Equal("01414263400106" + "341200012001FFFF" + "02" + "000000" + "EEEE" + "0102ABFF" + "0A0B" +
                "0000000000" + "3E02" + "212001", Assembler.Hex(bytes));
            // 15 matches the source's line count.
            Assert.Contains(";503 15 0 0", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void UnknownMnemonicAndUnparsableOperandsAreReportedOnceAndFail()
        {
            // FOO is taken as a label, so the unknown instruction is the A after it. The last two
            // lines parse but have no Z80 encoding (": nop" keeps PUSH and POP from reading line 8).
            string[] errors = Assembler.Errors(" org 0\n foo a\n inc )\n cp ,\n push )\n srl ,\n push (hl) : nop\n" +
                " pop (hl) : nop\n nop\n", out int exitCode);
            // Short starts at the file name, so skipping one word and taking two leaves "line
            // code".
            Assert.Equal(new[] { "2 ;608", "3 ;529", "4 ;529", "5 ;529", "6 ;529", "7 ;592", "8 ;593" },
                Short(errors).Select(l => string.Join(" ", l.Split(' ').Skip(1).Take(2))));
            Assert.Equal(-1, exitCode);
        }

        [Fact]
        public void OutOfRangeBranchesAndUndefinedLabelAreReportedOnceAndFail()
        {
            // djnz at 80h counts from 82h back to 0, -130, and jr far at 82h counts from 84h to
            // far at 109h, +133, both past -128 to 127.
            byte[] bytes = Assembler.Bytes(" org 0\nback: nop\n ds 127\n djnz back\n jr far\n jp nowhere\n" +
                " ds 130\nfar: nop\n", out var run);
            string[] lines = Short(run.Output.Split('\n'));
            // The undefined-label line is cut down to its line and name; the rest of its wording
            // goes unchecked.
            Assert.Equal(new[] { "prog.asm 4 ;571", "prog.asm 5 ;574", "prog.asm 6 NOWHERE" },
                lines.Select(l => l.StartsWith("prog.asm 6 ") && l.Contains("NOWHERE") ? "prog.asm 6 NOWHERE" : l));
            // 8 matches the line count and 3 the error lines above.
            Assert.Contains(";503 8 3 0", run.Output);
            Assert.Equal(-1, run.ExitCode);
            // A failed run yields no bytes.
            Assert.Empty(bytes);
        }
    }
}
