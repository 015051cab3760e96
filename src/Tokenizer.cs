using System.Collections.Generic;
using System.Text;

namespace App
{
    /// <summary>
    /// Reads source text as tokens for both passes. Offset indexes Source.Data and is the reader's
    /// own position: code that reads Source through its Position copies Offset in first and back
    /// after. A line break moves LineNumber and LinesProcessed as it is crossed, so a token put
    /// back by UngetToken (Offset = TokenStart) keeps the line of the token. Include files, macro
    /// expansions and pushed text are source frames on one stack with the FOR frames of
    /// PushFrame; PopFrame returns to the state saved under the top one.
    /// </summary>
    public class Tokenizer
    {
        /// <summary>
        /// Value of each hex digit by character code, -1 for any other character.
        /// </summary>
        public static int[] HexValues = MakeHexValues();

        static CellGrid Words = MakeWords();

        public ByteBuffer Source;
        public int Offset;
        public string FileName;
        public int LineNumber;
        public int LinesProcessed;
        /// <summary>
        /// Saved and put back by the FOR loop; nothing reads it, so the reader does not track it.
        /// </summary>
        public int Column;
        public string TokenText;
        public int TokenStart;
        /// <summary>
        /// Kind of the token last read.
        /// </summary>
        public TokenKind ie;
        /// <summary>
        /// Set when the last Evaluate met a label not defined yet.
        /// </summary>
        public bool Unresolved;
        /// <summary>
        /// Files and lines the current source frames were entered from, the latest on top.
        /// </summary>
        public Stack<string> ht = new Stack<string>();
        public Stack<int> hs = new Stack<int>();

        /// <summary>
        /// Include depth: -1 in the outermost source.
        /// </summary>
        public int ho { get { return ht.Count - 1; } }

        long tokenValue;
        bool strict;
        ScanMode mode = ScanMode.Standard;
        Stack<(Token state, object item, bool source)> frames = new Stack<(Token, object, bool)>();

        public void Reset()
        {
            frames.Clear();
            ht.Clear();
            hs.Clear();
            Source = null;
            FileName = "";
            TokenText = "";
            LineNumber = 0;
            LinesProcessed = 0;
            mode = ScanMode.Standard;
            ie = TokenKind.None;
        }

        public void SetScanMode(ScanMode m)
        {
            mode = m;
        }

        /// <summary>
        /// Makes buffer the source read next from offset. The outermost source (root) starts an
        /// empty frame stack; any other saves the current state, to which PopFrame returns.
        /// </summary>
        public void PushSource(string name, ByteBuffer buffer, int length, int offset, bool root)
        {
            if (root)
            {
                frames.Clear();
                ht.Clear();
                hs.Clear();
            }
            else
            {
                frames.Push((SaveToken(), null, true));
                ht.Push(FileName);
                hs.Push(LineNumber);
            }
            Source = buffer;
            Offset = TokenStart = offset;
            FileName = name;
            LineNumber = 1;
            TokenText = "";
        }

        public void PushText(string name, string text)
        {
            byte[] data = Encoding.Latin1.GetBytes(text);
            PushSource(name, new ByteBuffer(data), data.Length, 0, false);
        }

        /// <summary>
        /// Saves the current state with item, for a PopFrame to come back to.
        /// </summary>
        public void PushFrame(object item)
        {
            frames.Push((SaveToken(), item, false));
        }

        /// <summary>
        /// Returns to the state under the top frame and gives its item (null for a source frame).
        /// The result is the number of frames left less one, or -2 when there was none to take.
        /// </summary>
        public int PopFrame(out object item)
        {
            item = null;
            // NEXT takes only a FOR frame, never the source it stands in.
            if (frames.Count == 0 || (ie == TokenKind.Next && frames.Peek().source))
            {
                return -2;
            }
            var frame = frames.Pop();
            int lines = LinesProcessed;
            RestoreToken(frame.state);
            LinesProcessed = lines;
            if (frame.source)
            {
                ht.Pop();
                hs.Pop();
            }
            item = frame.item;
            return frames.Count - 1;
        }

        public Token SaveToken()
        {
            Token t = new Token();
            t.Stream = Source;
            t.End = Offset;
            t.Start = TokenStart;
            t.Text = TokenText;
            t.Line = LineNumber;
            t.Label = FileName;
            t.Index = LinesProcessed;
            return t;
        }

        public void RestoreToken(Token t)
        {
            Source = t.Stream;
            Offset = t.End;
            TokenStart = t.Start;
            TokenText = t.Text;
            LineNumber = t.Line;
            FileName = t.Label;
            LinesProcessed = t.Index;
        }

        char Peek(int ahead = 0)
        {
            int i = Offset + ahead;
            return (Source != null && i < Source.Data.Length) ? (char)Source.Data[i] : '\0';
        }

        bool AtEnd()
        {
            return Source == null || Offset >= Source.Data.Length;
        }

        static bool IsWordChar(char c)
        {
            return char.IsAsciiLetterOrDigit(c) || c == '_' || c == '.' || c == '@' || c == '!' || c == '?';
        }

        void SkipSpaces()
        {
            while (!AtEnd() && Peek() != '\r' && Peek() != '\n' && Peek() <= ' ')
            {
                Offset++;
            }
        }

        public void SkipToEndOfLine()
        {
            while (!AtEnd() && Peek() != '\r' && Peek() != '\n')
            {
                Offset++;
            }
        }

        /// <summary>
        /// Moves past the end of this line and its line break.
        /// </summary>
        public void NextLine()
        {
            SkipToEndOfLine();
            if (AtEnd())
            {
                return;
            }
            if (Peek() == '\r' && Peek(1) == '\n')
            {
                Offset++;
            }
            Offset++;
            LineNumber++;
            LinesProcessed++;
        }

        /// <summary>
        /// Reads the next token, past spaces, ';' comments and line breaks. Words are upper-cased
        /// in TokenText and looked up among the keywords of the scan mode; right after DEVICE they
        /// are looked up among the device names.
        /// </summary>
        public TokenKind NextToken()
        {
            while (true)
            {
                SkipSpaces();
                if (Peek() == ';')
                {
                    SkipToEndOfLine();
                }
                if (AtEnd() || (Peek() != '\r' && Peek() != '\n'))
                {
                    break;
                }
                NextLine();
            }
            TokenStart = Offset;
            ie = Scan();
            return ie;
        }

        TokenKind Scan()
        {
            if (AtEnd())
            {
                // The end of the source also ends a last line that has no line break.
                if (Offset > 0 && Source.Data[Offset - 1] != '\n' && Source.Data[Offset - 1] != '\r')
                {
                    LineNumber++;
                }
                TokenText = "";
                return TokenKind.EndOfFile;
            }
            char c = Peek();
            Offset++;
            if (char.IsAsciiLetter(c) || c == '_' || c == '.' || c == '@' || (c == '!' && IsWordChar(Peek())))
            {
                while (IsWordChar(Peek()))
                {
                    Offset++;
                }
                TokenText = Encoding.Latin1.GetString(Source.Data, TokenStart, Offset - TokenStart).ToUpperInvariant();
                // The shadow register pair is written AF'.
                if (TokenText == "AF" && Peek() == '\'')
                {
                    Offset++;
                }
                return Keyword(TokenText);
            }
            if (char.IsAsciiDigit(c) || (c == '$' && HexDigit(Peek())) || (c == '%' && (Peek() == '0' || Peek() == '1')))
            {
                return ReadNumber();
            }
            if (c == '"' || c == '\'')
            {
                ReadDelimited(c);
                return TokenKind.StringLiteral;
            }
            TokenText = c.ToString();
            switch (c)
            {
                case ',': return TokenKind.Comma;
                case ':': return TokenKind.Colon;
                case '=': return TokenKind.Assign;
                case '#': return TokenKind.HashSign;
                case '(': return TokenKind.K;
                case ')': return TokenKind.k;
                case '+': return TokenKind.l;
                case '-': return TokenKind.L;
                case '$': tokenValue = EngineState.Limit; return TokenKind.d;
                case '~': return TokenKind.aK;
                case '!': return TokenKind.ac;
                case '<': return TokenKind.o;
                case '>': return TokenKind.Y;
            }
            return TokenKind.Unsupported;
        }

        static bool HexDigit(char c)
        {
            return c < 128 && HexValues[c] != -1;
        }

        /// <summary>
        /// Decimal, hex ($FF, 0xFF, 0FFh) and binary (%101, 0b101).
        /// </summary>
        TokenKind ReadNumber()
        {
            while (char.IsAsciiLetterOrDigit(Peek()))
            {
                Offset++;
            }
            TokenText = Encoding.Latin1.GetString(Source.Data, TokenStart, Offset - TokenStart).ToUpperInvariant();
            string digits = TokenText;
            int radix = 10;
            if (digits[0] == '$')
            {
                radix = 16;
                digits = digits.Substring(1);
            }
            else if (digits[0] == '%')
            {
                radix = 2;
                digits = digits.Substring(1);
            }
            else if (digits.StartsWith("0X"))
            {
                radix = 16;
                digits = digits.Substring(2);
            }
            else if (digits.EndsWith("H"))
            {
                radix = 16;
                digits = digits.Substring(0, digits.Length - 1);
            }
            else if (digits.StartsWith("0B"))
            {
                radix = 2;
                digits = digits.Substring(2);
            }
            tokenValue = 0;
            foreach (char c in digits)
            {
                int v = HexDigit(c) ? HexValues[c] : 99;
                if (v >= radix)
                {
                    Logger.Print("bad number " + TokenText);
                    break;
                }
                tokenValue = tokenValue * radix + v;
            }
            return TokenKind.d;
        }

        /// <summary>
        /// Reads up to the closing delimiter, which is consumed, or to the end of the line; the
        /// text between goes to TokenText as it stands.
        /// </summary>
        public void ReadDelimited(char delimiter)
        {
            int start = Offset;
            while (!AtEnd() && Peek() != delimiter && Peek() != '\r' && Peek() != '\n')
            {
                Offset++;
            }
            TokenText = Encoding.Latin1.GetString(Source.Data, start, Offset - start);
            if (Peek() == delimiter)
            {
                Offset++;
            }
        }

        public void UngetToken()
        {
            Offset = TokenStart;
        }

        /// <summary>
        /// The name of the identifier just read.
        /// </summary>
        public string ReadName()
        {
            return TokenText;
        }

        /// <summary>
        /// Takes the character c (a letter in either case) if it comes next on this line, after
        /// spaces.
        /// </summary>
        public bool Accept(char c)
        {
            SkipSpaces();
            if (char.ToUpperInvariant(Peek()) != c)
            {
                return false;
            }
            Offset++;
            return true;
        }

        /// <summary>
        /// An undefined label gives 0; it is reported in pass 2, and in pass 1 too when required
        /// is set, for values that pass 1 must know (sizes, EQU, SET, FOR).
        /// </summary>
        public long Evaluate(bool required)
        {
            strict = required;
            Unresolved = false;
            return Binary(0);
        }

        public long EvaluateCondition()
        {
            return Evaluate(true);
        }

        /// <summary>
        /// 1 when the name that follows is defined, else 0.
        /// </summary>
        public long EvaluateDefined()
        {
            if (NextToken() != TokenKind.Identifier)
            {
                Logger.Print("name expected");
                return 0;
            }
            return EntryStore.FindEntry(TokenText) != null ? 1 : 0;
        }

        // Binary operators by level, lowest binding first; longer spellings are tried first.
        static readonly string[] Operators = { "||", "&&", "==", "!=", "<>", "<=", ">=", "<<", ">>", "|", "^", "&", "=", "<", ">", "+", "-", "*", "/", "%" };
        static readonly int[] Levels = { 0, 1, 5, 5, 5, 6, 6, 7, 7, 2, 3, 4, 5, 6, 6, 8, 8, 9, 9, 9 };

        long Binary(int level)
        {
            if (level > 9)
            {
                return Unary();
            }
            long left = Binary(level + 1);
            while (true)
            {
                int back = Offset;
                SkipSpaces();
                int op = 0;
                while (op < Operators.Length && !Next(Operators[op]))
                {
                    op++;
                }
                if (op == Operators.Length || Levels[op] != level)
                {
                    Offset = back;
                    return left;
                }
                Offset += Operators[op].Length;
                long right = Binary(level + 1);
                switch (Operators[op])
                {
                    case "||": left = (left != 0 || right != 0) ? 1 : 0; break;
                    case "&&": left = (left != 0 && right != 0) ? 1 : 0; break;
                    case "|": left |= right; break;
                    case "^": left ^= right; break;
                    case "&": left &= right; break;
                    case "=":
                    case "==": left = left == right ? 1 : 0; break;
                    case "!=":
                    case "<>": left = left != right ? 1 : 0; break;
                    case "<": left = left < right ? 1 : 0; break;
                    case ">": left = left > right ? 1 : 0; break;
                    case "<=": left = left <= right ? 1 : 0; break;
                    case ">=": left = left >= right ? 1 : 0; break;
                    case "<<": left <<= (int)right; break;
                    case ">>": left >>= (int)right; break;
                    case "+": left += right; break;
                    case "-": left -= right; break;
                    case "*": left *= right; break;
                    default:
                        if (right == 0)
                        {
                            Logger.Print("division by zero");
                            return 0;
                        }
                        left = Operators[op] == "/" ? left / right : left % right;
                        break;
                }
            }
        }

        bool Next(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (Peek(i) != text[i])
                {
                    return false;
                }
            }
            return true;
        }

        long Unary()
        {
            switch (NextToken())
            {
                case TokenKind.d:
                    return tokenValue;
                case TokenKind.Identifier:
                    {
                        Entry entry = EntryStore.FindEntry(TokenText);
                        if (entry != null)
                        {
                            return entry.Value;
                        }
                        Unresolved = true;
                        if (strict || EngineState.Phase == 2)
                        {
                            Logger.Print("undefined label " + TokenText);
                        }
                        return 0;
                    }
                case TokenKind.StringLiteral:
                    if (TokenText.Length == 1 || TokenText.Length == 2)
                    {
                        return TokenText.Length == 1 ? TokenText[0] : (TokenText[0] << 8) | TokenText[1];
                    }
                    break;
                case TokenKind.l:
                    return Unary();
                case TokenKind.L:
                    return -Unary();
                case TokenKind.aK:
                    return ~Unary();
                case TokenKind.ac:
                    return Unary() == 0 ? 1 : 0;
                case TokenKind.o:
                    return Unary() & 255;
                case TokenKind.Y:
                    return (Unary() >> 8) & 255;
                case TokenKind.K:
                    {
                        long value = Binary(0);
                        if (!Accept(')'))
                        {
                            Logger.Print("')' expected");
                        }
                        return value;
                    }
            }
            // A name defined from the command line may spell a keyword (NEG).
            Entry named = EntryStore.FindEntry(TokenText);
            if (named != null)
            {
                return named.Value;
            }
            Logger.Print("expression expected");
            UngetToken();
            return 0;
        }

        TokenKind Keyword(string word)
        {
            CellGrid grid = Words;
            Cell cell = null;
            foreach (char c in word)
            {
                if (grid == null || c >= CellGrid.Size)
                {
                    return TokenKind.Identifier;
                }
                cell = grid.GetCell(c);
                grid = cell.Grid;
            }
            if (ie == TokenKind.Device && cell.Tag != Sigil.A)
            {
                return (TokenKind)cell.Tag;
            }
            if (cell.Kind != Sigil.A && (cell.Source & (Sentinel)mode) != 0)
            {
                return (TokenKind)cell.Kind;
            }
            return TokenKind.Identifier;
        }

        static int[] MakeHexValues()
        {
            int[] values = new int[128];
            for (int i = 0; i < 128; i++)
            {
                values[i] = char.IsAsciiHexDigit((char)i) ? System.Convert.ToInt32(((char)i).ToString(), 16) : -1;
            }
            return values;
        }

        /// <summary>
        /// Adds each space-separated word, with the kinds from kinds at the same places, to the
        /// keyword grid: as a keyword of the modes in source, or (device true) as a device name.
        /// </summary>
        static void Add(CellGrid root, string words, TokenKind[] kinds, Sentinel source, bool device = false)
        {
            string[] list = words.Split(' ');
            for (int w = 0; w < list.Length; w++)
            {
                CellGrid grid = root;
                Cell cell = null;
                foreach (char c in list[w])
                {
                    if (grid == null)
                    {
                        grid = cell.Grid = new CellGrid();
                    }
                    cell = grid.GetCell(c);
                    grid = cell.Grid;
                }
                if (device)
                {
                    cell.Tag = (Sigil)kinds[w];
                }
                else
                {
                    cell.Kind = (Sigil)kinds[w];
                    cell.Source = source;
                }
            }
        }

        static CellGrid MakeWords()
        {
            CellGrid root = new CellGrid();
            Sentinel z80 = Sentinel.Standard | Sentinel.Alternate | Sentinel.Combined;
            Sentinel all = z80 | Sentinel.Extended;
            Add(root, "EQU SET RB RW MACRO ENDM FOR TO STEP NEXT PRINT DISPLAY STRUCT ENDS INCLUDE INCBIN INCLUDEPROGRAM COMMAND ORG DISP ALIGN BANK HEX DB DW DS IFDEF IFNDEF IF ELSE ENDIF SAVE SAVESNAPSHOT SAVEIMAGE SAVEPROGRAM DEVICE A NOP INC DEC ADC SBC AND BIT",
                new[] { TokenKind.Equ, TokenKind.Set, TokenKind.ReserveByte, TokenKind.ReserveWord, TokenKind.Macro, TokenKind.EndMacro, TokenKind.For, TokenKind.To, TokenKind.Step, TokenKind.Next, TokenKind.Print, TokenKind.Display, TokenKind.StructStart, TokenKind.StructEnd, TokenKind.Include, TokenKind.IncludeBinary, TokenKind.IncludeProgram, TokenKind.Command, TokenKind.Org, TokenKind.Disp, TokenKind.Align, TokenKind.Bank, TokenKind.Hex, TokenKind.Byte, TokenKind.Word, TokenKind.Space, TokenKind.IfDef, TokenKind.IfNotDef, TokenKind.If, TokenKind.Else, TokenKind.EndIf, TokenKind.Save, TokenKind.SaveSnapshot, TokenKind.SaveImage, TokenKind.SaveProgram, TokenKind.Device, TokenKind.aF, TokenKind.Bu, TokenKind.BQ, TokenKind.BO, TokenKind.BE, TokenKind.Bz, TokenKind.Be, TokenKind.BH }, all);
            Add(root, "LD EX DJNZ JR ADD SUB XOR OR CP RET PUSH POP JP CALL RST OUT IN RLC RRC RL RR SLA SLL SRA SRL RES IM IND INDR INI INIR DAA RLCA EI DI EXX HALT RRCA RLA RRA CPL SCF CCF RETI RETN OUTI OUTD CPD CPDR CPI CPIR LDD LDDR LDI LDIR NEG OTDR OTIR RLD RRD",
                new[] { TokenKind.cX, TokenKind.cY, TokenKind.cz, TokenKind.Da, TokenKind.cy, TokenKind.DE, TokenKind.De, TokenKind.DF, TokenKind.Df, TokenKind.Dh, TokenKind.Dg, TokenKind.DG, TokenKind.DI, TokenKind.Di, TokenKind.DH, TokenKind.DJ, TokenKind.Dj, TokenKind.Dq, TokenKind.DQ, TokenKind.Dp, TokenKind.DP, TokenKind.Dn, TokenKind.DO, TokenKind.DN, TokenKind.Do, TokenKind.DM, TokenKind.DW, TokenKind.Dr, TokenKind.DS, TokenKind.Ds, TokenKind.DT, TokenKind.Dt, TokenKind.cx, TokenKind.Dk, TokenKind.DL, TokenKind.DK, TokenKind.Dd, TokenKind.cZ, TokenKind.DA, TokenKind.DB, TokenKind.DC, TokenKind.Dc, TokenKind.DD, TokenKind.Du, TokenKind.DU, TokenKind.Dv, TokenKind.DV, TokenKind.Dw, TokenKind.DX, TokenKind.Dx, TokenKind.DY, TokenKind.Dz, TokenKind.DZ, TokenKind.Dy, TokenKind.DR, TokenKind.dA, TokenKind.dd, TokenKind.dE, TokenKind.de, TokenKind.dF }, z80);
            Add(root, "B C D E H L R I IXL IXH IYL IYH AF BC DE HL IX IY SP NZ Z NC PO PE P M",
                new[] { TokenKind.dU, TokenKind.du, TokenKind.dV, TokenKind.dv, TokenKind.dW, TokenKind.dw, TokenKind.dX, TokenKind.dx, TokenKind.dY, TokenKind.dy, TokenKind.dZ, TokenKind.dz, TokenKind.dN, TokenKind.dn, TokenKind.dO, TokenKind.@do, TokenKind.dP, TokenKind.dp, TokenKind.dQ, TokenKind.EA, TokenKind.EB, TokenKind.Ea, TokenKind.EC, TokenKind.Eb, TokenKind.Ec, TokenKind.ED }, z80);
            Add(root, "LDIX LDIRX LDDX LDDRX LDPIRX LDWS MUL NEXTREG SWAPNIB OUTINB PIXELDN PIXELAD SETAE MIRROR TEST BSLA BSRA BSRL BSRF BRLC",
                new[] { TokenKind.da, TokenKind.dB, TokenKind.db, TokenKind.dC, TokenKind.dc, TokenKind.dD, TokenKind.dg, TokenKind.dG, TokenKind.dH, TokenKind.df, TokenKind.dh, TokenKind.dI, TokenKind.di, TokenKind.dJ, TokenKind.dj, TokenKind.dk, TokenKind.dL, TokenKind.dl, TokenKind.dM, TokenKind.dm }, Sentinel.Alternate | Sentinel.Combined);
            Add(root, "X Y ASL BCC BCS BEQ BMI BNE BPL BRK BVC BVS CLC CLD CLI CLV CMP CPX CPY DEX DEY EOR INX INY JMP JSR LDA LDX LDY LSR ORA PHA PHP PLA PLP ROL ROR RTI RTS SEC SED SEI STA STX STY TAX TAY TSX TXA TXS TYA",
                new[] { TokenKind.RegisterX, TokenKind.RegisterY, TokenKind.Asl, TokenKind.Bcc, TokenKind.Bcs, TokenKind.Beq, TokenKind.Bmi, TokenKind.Bne, TokenKind.Bpl, TokenKind.Brk, TokenKind.Bvc, TokenKind.Bvs, TokenKind.Clc, TokenKind.Cld, TokenKind.Cli, TokenKind.Clv, TokenKind.Cmp, TokenKind.Cpx, TokenKind.Cpy, TokenKind.Dex, TokenKind.Dey, TokenKind.Eor, TokenKind.Inx, TokenKind.Iny, TokenKind.Jmp, TokenKind.Jsr, TokenKind.Lda, TokenKind.Ldx, TokenKind.Ldy, TokenKind.Lsr, TokenKind.Ora, TokenKind.Pha, TokenKind.Php, TokenKind.Pla, TokenKind.Plp, TokenKind.Rol, TokenKind.Ror, TokenKind.Rti, TokenKind.Rts, TokenKind.Sec, TokenKind.Sed, TokenKind.Sei, TokenKind.Sta, TokenKind.Stx, TokenKind.Sty, TokenKind.Tax, TokenKind.Tay, TokenKind.Tsx, TokenKind.Txa, TokenKind.Txs, TokenKind.Tya }, Sentinel.Extended);
            Add(root, "ACTIVE RANK TIER SCALE SLOT WINDOW QUOTA SEQUENCE SIGN STRIDE CURSOR PENDING LEVEL ANCHOR STEP NONE",
                new[] { TokenKind.DeviceActive, TokenKind.DeviceRank, TokenKind.DeviceTier, TokenKind.DeviceScale, TokenKind.DeviceSlot, TokenKind.DeviceWindow, TokenKind.DeviceQuota, TokenKind.DeviceSequence, TokenKind.DeviceSign, TokenKind.DeviceStride, TokenKind.DeviceCursor, TokenKind.DevicePending, TokenKind.DeviceLevel, TokenKind.DeviceAnchor, TokenKind.DeviceStep, TokenKind.DeviceNone }, Sentinel.A, true);
            return root;
        }
    }
}
