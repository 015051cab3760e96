using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// The 6502 emitter, fed every instruction token while a device sets EngineState.Slot. Each
    /// statement is parsed into one addressing-mode column of Opcodes; Emit stores the opcode and
    /// its operand bytes, Measure only moves the counters by the same size. Where a mnemonic has
    /// both a zero-page and an absolute form, pass 1 picks zero page only for a known value in
    /// 0..255 and records the pick, and pass 2 replays the picks in order, so both passes give a
    /// statement the same size.
    /// </summary>
    public class Mos6502Emitter : InstructionEmitter
    {
        const int Implied = 0, Accumulator = 1, Immediate = 2, ZeroPage = 3, ZeroPageX = 4, ZeroPageY = 5,
            Indirect = 9, IndirectX = 10, IndirectY = 11, Relative = 12;

        /// <summary>
        /// Bytes of a statement by mode column.
        /// </summary>
        static readonly int[] Sizes = { 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 2, 2, 2 };

        /// <summary>
        /// Opcode of each mnemonic by mode column, -1 where it lacks the mode. The absolute columns
        /// are the zero-page ones plus 3.
        /// </summary>
        static readonly Dictionary<TokenKind, int[]> Opcodes = MakeOpcodes(
            //                    imp acc imm zp  zpX zpY abs abX abY ind inX inY rel
            TokenKind.Adc,         "-- -- 69 65 75 -- 6D 7D 79 -- 61 71 --",
            TokenKind.And,         "-- -- 29 25 35 -- 2D 3D 39 -- 21 31 --",
            TokenKind.Asl,         "-- 0A -- 06 16 -- 0E 1E -- -- -- -- --",
            TokenKind.Bcc,         "-- -- -- -- -- -- -- -- -- -- -- -- 90",
            TokenKind.Bcs,         "-- -- -- -- -- -- -- -- -- -- -- -- B0",
            TokenKind.Beq,         "-- -- -- -- -- -- -- -- -- -- -- -- F0",
            TokenKind.Bit,         "-- -- -- 24 -- -- 2C -- -- -- -- -- --",
            TokenKind.Bmi,         "-- -- -- -- -- -- -- -- -- -- -- -- 30",
            TokenKind.Bne,         "-- -- -- -- -- -- -- -- -- -- -- -- D0",
            TokenKind.Bpl,         "-- -- -- -- -- -- -- -- -- -- -- -- 10",
            TokenKind.Brk,         "00 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Bvc,         "-- -- -- -- -- -- -- -- -- -- -- -- 50",
            TokenKind.Bvs,         "-- -- -- -- -- -- -- -- -- -- -- -- 70",
            TokenKind.Clc,         "18 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Cld,         "D8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Cli,         "58 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Clv,         "B8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Cmp,         "-- -- C9 C5 D5 -- CD DD D9 -- C1 D1 --",
            TokenKind.Cpx,         "-- -- E0 E4 -- -- EC -- -- -- -- -- --",
            TokenKind.Cpy,         "-- -- C0 C4 -- -- CC -- -- -- -- -- --",
            TokenKind.Dec,         "-- -- -- C6 D6 -- CE DE -- -- -- -- --",
            TokenKind.Dex,         "CA -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Dey,         "88 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Eor,         "-- -- 49 45 55 -- 4D 5D 59 -- 41 51 --",
            TokenKind.Inc,         "-- -- -- E6 F6 -- EE FE -- -- -- -- --",
            TokenKind.Inx,         "E8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Iny,         "C8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Jmp,         "-- -- -- -- -- -- 4C -- -- 6C -- -- --",
            TokenKind.Jsr,         "-- -- -- -- -- -- 20 -- -- -- -- -- --",
            TokenKind.Lda,         "-- -- A9 A5 B5 -- AD BD B9 -- A1 B1 --",
            TokenKind.Ldx,         "-- -- A2 A6 -- B6 AE -- BE -- -- -- --",
            TokenKind.Ldy,         "-- -- A0 A4 B4 -- AC BC -- -- -- -- --",
            TokenKind.Lsr,         "-- 4A -- 46 56 -- 4E 5E -- -- -- -- --",
            TokenKind.Nop,         "EA -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Ora,         "-- -- 09 05 15 -- 0D 1D 19 -- 01 11 --",
            TokenKind.Pha,         "48 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Php,         "08 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Pla,         "68 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Plp,         "28 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Rol,         "-- 2A -- 26 36 -- 2E 3E -- -- -- -- --",
            TokenKind.Ror,         "-- 6A -- 66 76 -- 6E 7E -- -- -- -- --",
            TokenKind.Rti,         "40 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Rts,         "60 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Sbc,         "-- -- E9 E5 F5 -- ED FD F9 -- E1 F1 --",
            TokenKind.Sec,         "38 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Sed,         "F8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Sei,         "78 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Sta,         "-- -- -- 85 95 -- 8D 9D 99 -- 81 91 --",
            TokenKind.Stx,         "-- -- -- 86 -- 96 8E -- -- -- -- -- --",
            TokenKind.Sty,         "-- -- -- 84 94 -- 8C -- -- -- -- -- --",
            TokenKind.Tax,         "AA -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Tay,         "A8 -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Tsx,         "BA -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Txa,         "8A -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Txs,         "9A -- -- -- -- -- -- -- -- -- -- -- --",
            TokenKind.Tya,         "98 -- -- -- -- -- -- -- -- -- -- -- --");

        /// <summary>
        /// Zero-page picks in statement order: written in pass 1, read back in pass 2.
        /// </summary>
        readonly List<bool> picks = new List<bool>();
        int pick;
        int start;

        static Dictionary<TokenKind, int[]> MakeOpcodes(params object[] rows)
        {
            var table = new Dictionary<TokenKind, int[]>();
            for (int i = 0; i < rows.Length; i += 2)
            {
                string[] cells = ((string)rows[i + 1]).Split(' ');
                table[(TokenKind)rows[i]] = System.Array.ConvertAll(cells, c => c == "--" ? -1 : System.Convert.ToInt32(c, 16));
            }
            return table;
        }

        /// <summary>
        /// Parses the statement and gives its size, 0 after an error, with the opcode in the low
        /// byte of code and the operand above it.
        /// </summary>
        int Encode(TokenKind token, out int code)
        {
            code = 0;
            start = EngineState.Context.LineNumber;
            string name = EngineState.Context.TokenText;
            if (!Opcodes.TryGetValue(token, out int[] row))
            {
                Report("unknown instruction " + name);
                EngineState.Context.SkipToEndOfLine();
                return 0;
            }
            int mode = ParseOperand(out long value);
            if (mode < 0)
            {
                return 0;
            }
            if (mode == Implied && row[Implied] < 0)
            {
                mode = Accumulator;
            }
            else if (mode == ZeroPage && row[Relative] >= 0)
            {
                mode = Relative;
                value -= EngineState.Address + 2;
            }
            else if (mode >= ZeroPage && mode <= ZeroPageY && row[mode + 3] >= 0 && (row[mode] < 0 || !PickZeroPage(value)))
            {
                mode += 3;
            }
            if (row[mode] < 0)
            {
                Report("no such addressing mode for " + name);
                return 0;
            }
            if (EngineState.Pass == 2)
            {
                if (mode == Relative && (value < -128 || value > 127))
                {
                    Report("branch out of range");
                    return 0;
                }
                bool zeroPage = mode >= ZeroPage && mode <= ZeroPageY || mode == IndirectX || mode == IndirectY;
                if (zeroPage && (value < 0 || value > 255))
                {
                    Report("zero page address out of range");
                    return 0;
                }
            }
            code = row[mode] | (int)(value & 65535) << 8;
            return Sizes[mode];
        }

        /// <summary>
        /// Reads the operand into a mode column (a zero-page one for any address) and its value;
        /// -1 after a reported error.
        /// </summary>
        int ParseOperand(out long value)
        {
            value = 0;
            TokenKind t = Next();
            switch (t)
            {
                case TokenKind.EndOfFile:
                case TokenKind.Colon:
                    EngineState.Context.UngetToken();
                    return Implied;
                case TokenKind.RegisterA:
                    return Accumulator;
                case TokenKind.HashSign:
                    value = EngineState.Context.Evaluate(false) & 255;
                    return Immediate;
                case TokenKind.LeftParen:
                    value = EngineState.Context.Evaluate(false);
                    t = Next();
                    if (t == TokenKind.Comma)
                    {
                        return Next() == TokenKind.RegisterX && Next() == TokenKind.RightParen ? IndirectX : Fail();
                    }
                    if (t != TokenKind.RightParen)
                    {
                        return Fail();
                    }
                    if (Next() == TokenKind.Comma)
                    {
                        return Next() == TokenKind.RegisterY ? IndirectY : Fail();
                    }
                    EngineState.Context.UngetToken();
                    return Indirect;
                case TokenKind.Number:
                case TokenKind.Identifier:
                case TokenKind.StringLiteral:
                case TokenKind.Plus:
                case TokenKind.Minus:
                case TokenKind.Tilde:
                case TokenKind.Exclamation:
                case TokenKind.LessThan:
                case TokenKind.GreaterThan:
                    EngineState.Context.UngetToken();
                    value = EngineState.Context.Evaluate(false);
                    if (Next() != TokenKind.Comma)
                    {
                        EngineState.Context.UngetToken();
                        return ZeroPage;
                    }
                    t = Next();
                    return t == TokenKind.RegisterX ? ZeroPageX : t == TokenKind.RegisterY ? ZeroPageY : Fail();
            }
            return Fail();
        }

        /// <summary>
        /// The next token of this statement's line, EndOfFile once the line has ended.
        /// </summary>
        TokenKind Next()
        {
            TokenKind t = EngineState.Context.NextToken();
            return EngineState.Context.LineNumber == start ? t : TokenKind.EndOfFile;
        }

        /// <summary>
        /// Reports a bad operand and skips the rest of its line (a token already read from a later
        /// line is put back instead).
        /// </summary>
        int Fail()
        {
            if (EngineState.Context.LineNumber != start)
            {
                EngineState.Context.UngetToken();
            }
            else
            {
                EngineState.Context.SkipToEndOfLine();
            }
            Report("bad operand");
            return -1;
        }

        /// <summary>
        /// Pass 1 picks zero page for a known value in 0..255 and records it; pass 2 replays.
        /// </summary>
        bool PickZeroPage(long value)
        {
            bool zeroPage;
            if (EngineState.Pass == 1)
            {
                zeroPage = !EngineState.Context.Unresolved && value >= 0 && value <= 255;
                if (pick < picks.Count)
                {
                    picks[pick] = zeroPage;
                }
                else
                {
                    picks.Add(zeroPage);
                }
            }
            else
            {
                zeroPage = pick < picks.Count && picks[pick];
            }
            pick++;
            return zeroPage;
        }

        /// <summary>
        /// Logs message on the statement's own line, even when a later line has been read.
        /// </summary>
        void Report(string message)
        {
            int line = EngineState.Context.LineNumber;
            EngineState.Context.LineNumber = start;
            Logger.Print(message);
            EngineState.Context.LineNumber = line;
        }

        /// <summary>
        /// Stores the statement's bytes through Driver.EmitByte, moving Address and MemoryOffset
        /// by one each.
        /// </summary>
        public override TokenKind Emit(TokenKind token)
        {
            int size = Encode(token, out int code);
            for (int i = 0; i < size; i++)
            {
                Driver.EmitByte(code & 255);
                code >>= 8;
                EngineState.Address++;
                EngineState.MemoryOffset++;
            }
            return token;
        }

        /// <summary>
        /// Parses as Emit does, stores nothing, and moves Address and MemoryOffset by the size at
        /// once.
        /// </summary>
        public override TokenKind Measure(TokenKind token)
        {
            int size = Encode(token, out _);
            EngineState.Address += size;
            EngineState.MemoryOffset += size;
            return token;
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// Rewinds the zero-page picks, which Main does before each pass.
        /// </summary>
        public override void Reset()
        {
            pick = 0;
        }
    }
}
