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
        public TokenKind LastKind;
        /// <summary>
        /// Set when the last Evaluate met a label not defined yet.
        /// </summary>
        public bool Unresolved;
        /// <summary>
        /// Files and lines the current source frames were entered from, the latest on top.
        /// </summary>
        public Stack<string> IncludeFiles = new Stack<string>();
        public Stack<int> IncludeLines = new Stack<int>();

        /// <summary>
        /// Include depth: -1 in the outermost source.
        /// </summary>
        public int IncludeDepth { get { return IncludeFiles.Count - 1; } }

        long tokenValue;
        bool strict;
        ScanMode mode = ScanMode.Standard;
        Stack<(Token state, object item, bool source)> frames = new Stack<(Token, object, bool)>();

        public void Reset()
        {
            frames.Clear();
            IncludeFiles.Clear();
            IncludeLines.Clear();
            Source = null;
            FileName = "";
            TokenText = "";
            LineNumber = 0;
            LinesProcessed = 0;
            mode = ScanMode.Standard;
            LastKind = TokenKind.None;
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
                IncludeFiles.Clear();
                IncludeLines.Clear();
            }
            else
            {
                frames.Push((SaveToken(), null, true));
                IncludeFiles.Push(FileName);
                IncludeLines.Push(LineNumber);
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
            if (frames.Count == 0 || (LastKind == TokenKind.Next && frames.Peek().source))
            {
                return -2;
            }
            var frame = frames.Pop();
            int lines = LinesProcessed;
            RestoreToken(frame.state);
            LinesProcessed = lines;
            if (frame.source)
            {
                IncludeFiles.Pop();
                IncludeLines.Pop();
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
            t.FileName = FileName;
            t.LinesProcessed = LinesProcessed;
            return t;
        }

        public void RestoreToken(Token t)
        {
            Source = t.Stream;
            Offset = t.End;
            TokenStart = t.Start;
            TokenText = t.Text;
            LineNumber = t.Line;
            FileName = t.FileName;
            LinesProcessed = t.LinesProcessed;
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
            LastKind = Scan();
            return LastKind;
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
                case '(': return TokenKind.LeftParen;
                case ')': return TokenKind.RightParen;
                case '+': return TokenKind.Plus;
                case '-': return TokenKind.Minus;
                case '$': tokenValue = EngineState.Address; return TokenKind.Number;
                case '~': return TokenKind.Tilde;
                case '!': return TokenKind.Exclamation;
                case '<': return TokenKind.LessThan;
                case '>': return TokenKind.GreaterThan;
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
            return TokenKind.Number;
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
                case TokenKind.Number:
                    return tokenValue;
                case TokenKind.Identifier:
                    {
                        Entry entry = EntryStore.FindEntry(TokenText);
                        if (entry != null)
                        {
                            return entry.Value;
                        }
                        Unresolved = true;
                        if (strict || EngineState.Pass == 2)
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
                case TokenKind.Plus:
                    return Unary();
                case TokenKind.Minus:
                    return -Unary();
                case TokenKind.Tilde:
                    return ~Unary();
                case TokenKind.Exclamation:
                    return Unary() == 0 ? 1 : 0;
                case TokenKind.LessThan:
                    return Unary() & 255;
                case TokenKind.GreaterThan:
                    return (Unary() >> 8) & 255;
                case TokenKind.LeftParen:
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
            if (LastKind == TokenKind.Device && cell.Device != TokenKind.None)
            {
                return cell.Device;
            }
            if (cell.Kind != TokenKind.None && (cell.Modes & mode) != 0)
            {
                return cell.Kind;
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
        /// keyword grid: as a keyword of the given modes, or (device true) as a device name.
        /// </summary>
        static void Add(CellGrid root, string words, TokenKind[] kinds, ScanMode modes, bool device = false)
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
                    cell.Device = kinds[w];
                }
                else
                {
                    cell.Kind = kinds[w];
                    cell.Modes = modes;
                }
            }
        }

        static CellGrid MakeWords()
        {
            CellGrid root = new CellGrid();
            ScanMode z80 = ScanMode.Standard | ScanMode.Alternate | ScanMode.Combined;
            ScanMode all = z80 | ScanMode.Extended;
            Add(root, "EQU SET RB RW MACRO ENDM FOR TO STEP NEXT PRINT DISPLAY STRUCT ENDS INCLUDE INCBIN INCLUDEPROGRAM COMMAND ORG DISP ALIGN BANK HEX DB DW DS IFDEF IFNDEF IF ELSE ENDIF SAVE SAVESNAPSHOT SAVEIMAGE SAVEPROGRAM DEVICE A NOP INC DEC ADC SBC AND BIT",
                new[] { TokenKind.Equ, TokenKind.Set, TokenKind.ReserveByte, TokenKind.ReserveWord, TokenKind.Macro, TokenKind.EndMacro, TokenKind.For, TokenKind.To, TokenKind.Step, TokenKind.Next, TokenKind.Print, TokenKind.Display, TokenKind.StructStart, TokenKind.StructEnd, TokenKind.Include, TokenKind.IncludeBinary, TokenKind.IncludeProgram, TokenKind.Command, TokenKind.Org, TokenKind.Disp, TokenKind.Align, TokenKind.Bank, TokenKind.Hex, TokenKind.Byte, TokenKind.Word, TokenKind.Space, TokenKind.IfDef, TokenKind.IfNotDef, TokenKind.If, TokenKind.Else, TokenKind.EndIf, TokenKind.Save, TokenKind.SaveSnapshot, TokenKind.SaveImage, TokenKind.SaveProgram, TokenKind.Device, TokenKind.RegisterA, TokenKind.Nop, TokenKind.Inc, TokenKind.Dec, TokenKind.Adc, TokenKind.Sbc, TokenKind.And, TokenKind.Bit }, all);
            Add(root, "LD EX DJNZ JR ADD SUB XOR OR CP RET PUSH POP JP CALL RST OUT IN RLC RRC RL RR SLA SLL SRA SRL RES IM IND INDR INI INIR DAA RLCA EI DI EXX HALT RRCA RLA RRA CPL SCF CCF RETI RETN OUTI OUTD CPD CPDR CPI CPIR LDD LDDR LDI LDIR NEG OTDR OTIR RLD RRD",
                new[] { TokenKind.Ld, TokenKind.Ex, TokenKind.Djnz, TokenKind.Jr, TokenKind.Add, TokenKind.Sub, TokenKind.Xor, TokenKind.Or, TokenKind.Cp, TokenKind.Ret, TokenKind.Push, TokenKind.Pop, TokenKind.Jp, TokenKind.Call, TokenKind.Rst, TokenKind.Out, TokenKind.In, TokenKind.Rlc, TokenKind.Rrc, TokenKind.Rl, TokenKind.Rr, TokenKind.Sla, TokenKind.Sll, TokenKind.Sra, TokenKind.Srl, TokenKind.Res, TokenKind.Im, TokenKind.Ind, TokenKind.Indr, TokenKind.Ini, TokenKind.Inir, TokenKind.Daa, TokenKind.Rlca, TokenKind.Ei, TokenKind.Di, TokenKind.Exx, TokenKind.Halt, TokenKind.Rrca, TokenKind.Rla, TokenKind.Rra, TokenKind.Cpl, TokenKind.Scf, TokenKind.Ccf, TokenKind.Reti, TokenKind.Retn, TokenKind.Outi, TokenKind.Outd, TokenKind.Cpd, TokenKind.Cpdr, TokenKind.Cpi, TokenKind.Cpir, TokenKind.Ldd, TokenKind.Lddr, TokenKind.Ldi, TokenKind.Ldir, TokenKind.Neg, TokenKind.Otdr, TokenKind.Otir, TokenKind.Rld, TokenKind.Rrd }, z80);
            Add(root, "B C D E H L R I IXL IXH IYL IYH AF BC DE HL IX IY SP NZ Z NC PO PE P M",
                new[] { TokenKind.RegisterB, TokenKind.RegisterC, TokenKind.RegisterD, TokenKind.RegisterE, TokenKind.RegisterH, TokenKind.RegisterL, TokenKind.RegisterR, TokenKind.RegisterI, TokenKind.RegisterIXL, TokenKind.RegisterIXH, TokenKind.RegisterIYL, TokenKind.RegisterIYH, TokenKind.RegisterAF, TokenKind.RegisterBC, TokenKind.RegisterDE, TokenKind.RegisterHL, TokenKind.RegisterIX, TokenKind.RegisterIY, TokenKind.RegisterSP, TokenKind.ConditionNZ, TokenKind.ConditionZ, TokenKind.ConditionNC, TokenKind.ConditionPO, TokenKind.ConditionPE, TokenKind.ConditionP, TokenKind.ConditionM }, z80);
            Add(root, "LDIX LDIRX LDDX LDDRX LDPIRX LDWS MUL NEXTREG SWAPNIB OUTINB PIXELDN PIXELAD SETAE MIRROR TEST BSLA BSRA BSRL BSRF BRLC",
                new[] { TokenKind.Ldix, TokenKind.Ldirx, TokenKind.Lddx, TokenKind.Lddrx, TokenKind.Ldpirx, TokenKind.Ldws, TokenKind.Mul, TokenKind.NextReg, TokenKind.SwapNib, TokenKind.OutInb, TokenKind.PixelDn, TokenKind.PixelAd, TokenKind.SetAE, TokenKind.Mirror, TokenKind.Test, TokenKind.Bsla, TokenKind.Bsra, TokenKind.Bsrl, TokenKind.Bsrf, TokenKind.Brlc }, ScanMode.Alternate | ScanMode.Combined);
            Add(root, "X Y ASL BCC BCS BEQ BMI BNE BPL BRK BVC BVS CLC CLD CLI CLV CMP CPX CPY DEX DEY EOR INX INY JMP JSR LDA LDX LDY LSR ORA PHA PHP PLA PLP ROL ROR RTI RTS SEC SED SEI STA STX STY TAX TAY TSX TXA TXS TYA",
                new[] { TokenKind.RegisterX, TokenKind.RegisterY, TokenKind.Asl, TokenKind.Bcc, TokenKind.Bcs, TokenKind.Beq, TokenKind.Bmi, TokenKind.Bne, TokenKind.Bpl, TokenKind.Brk, TokenKind.Bvc, TokenKind.Bvs, TokenKind.Clc, TokenKind.Cld, TokenKind.Cli, TokenKind.Clv, TokenKind.Cmp, TokenKind.Cpx, TokenKind.Cpy, TokenKind.Dex, TokenKind.Dey, TokenKind.Eor, TokenKind.Inx, TokenKind.Iny, TokenKind.Jmp, TokenKind.Jsr, TokenKind.Lda, TokenKind.Ldx, TokenKind.Ldy, TokenKind.Lsr, TokenKind.Ora, TokenKind.Pha, TokenKind.Php, TokenKind.Pla, TokenKind.Plp, TokenKind.Rol, TokenKind.Ror, TokenKind.Rti, TokenKind.Rts, TokenKind.Sec, TokenKind.Sed, TokenKind.Sei, TokenKind.Sta, TokenKind.Stx, TokenKind.Sty, TokenKind.Tax, TokenKind.Tay, TokenKind.Tsx, TokenKind.Txa, TokenKind.Txs, TokenKind.Tya }, ScanMode.Extended);
            Add(root, "ACTIVE RANK TIER SCALE SLOT WINDOW QUOTA SEQUENCE SIGN STRIDE CURSOR PENDING LEVEL ANCHOR STEP NONE",
                new[] { TokenKind.DeviceActive, TokenKind.DeviceRank, TokenKind.DeviceTier, TokenKind.DeviceScale, TokenKind.DeviceSlot, TokenKind.DeviceWindow, TokenKind.DeviceQuota, TokenKind.DeviceSequence, TokenKind.DeviceSign, TokenKind.DeviceStride, TokenKind.DeviceCursor, TokenKind.DevicePending, TokenKind.DeviceLevel, TokenKind.DeviceAnchor, TokenKind.DeviceStep, TokenKind.DeviceNone }, ScanMode.None, true);
            return root;
        }
    }
}
