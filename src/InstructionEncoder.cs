/*
 * Encodes one assembly statement at a time into up to four Z80 machine-code bytes packed into a
 * uint, lowest byte first. Emit and Measure both call EncodeStatement, which dispatches
 * on the statement token to a per-instruction encoder; most encoders get their operands from
 * ParseOperandPair and ParseOperand, which classify the tokens coming from EngineState.Context
 * into an OperandKind plus a 16-bit value. Each encoder then either finds the code in a fixed
 * table indexed by operand kinds or ORs immediates, displacements and addresses into a base value.
 * It returns an N whose A holds the bytes and whose Length holds the byte count, or -1 after logging
 * an error. Emit writes those bytes and advances EngineState.Address and Line once per byte,
 * and the relative-branch encoders take offsets from Limit + 2, so Limit must not be advanced for
 * a statement before it is encoded.
 */
namespace App {
    /// <summary>
    /// The only instance fields are the opcode tables at the end, and the methods here only read
    /// them, so every result depends on the token stream, EngineState and those tables.
    /// </summary>
    public class InstructionEncoder : InstructionEmitter {

        /// <summary>
        /// Classifies one operand into an m, setting A to an OperandKind and FirstValue to its value,
        /// address or displacement, and leaving a and SecondValue at their starting values. Any token
        /// sequence it does not recognise ends at the shared exit, which sets A to OperandKind.Error
        /// and logs one message.
        /// </summary>
        private OperandPair ParseOperand() {
            OperandPair parm = new OperandPair();
            // This file uses OperandKind.None to mark an absent operand: ParseOperandPair leaves a at
            // this value when no second operand follows, and the single-operand encoders reject
            // any other value in a.
            parm.First = OperandKind.None;
            parm.FirstValue = 0;
            parm.Second = OperandKind.None;
            parm.SecondValue = 0;
            // LineNumber is saved here and compared after the Context.NextToken() call; every accepted path
            // requires it to be unchanged, and a changed LineNumber goes straight to the OperandKind.Error
            // error at the end.
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber == start) {
                // For these twelve token kinds, Context.UngetToken() is called and the long from
                // Context.Evaluate(false) becomes an immediate; the cast to ushort keeps it modulo 65536,
                // so 70000 becomes 4464 and -1 becomes 65535.
                if (token == TokenKind.Number || token == TokenKind.Identifier || token == TokenKind.Plus || token == TokenKind.Minus || token == TokenKind.aj || token == TokenKind.Tilde || token == TokenKind.Exclamation || token == TokenKind.LessThan || token == TokenKind.GreaterThan || token == TokenKind.az || token == TokenKind.am || token == TokenKind.aN) {
                    EngineState.Context.UngetToken();
                    long value = EngineState.Context.Evaluate(false);
                    parm.First = OperandKind.Immediate;
                    parm.FirstValue = (ushort)value;
                    return parm;
                } else if (token == TokenKind.StringLiteral) {
                    parm.First = OperandKind.Immediate;
                    parm.FirstValue = 0;
                    int length = EngineState.Context.TokenText.Length;
                    if (length == 1) {
                        parm.FirstValue = EngineState.Context.TokenText[0];
                    } else if (length == 2) {
                        parm.FirstValue = (ushort)(EngineState.Context.TokenText[0] << 8);
                        parm.FirstValue |= EngineState.Context.TokenText[1];
                    } else {
                        // Any other length, including zero, logs an error but still returns kind O
                        // with value 0, so callers see an ordinary immediate of 0 rather than
                        // OperandKind.Error.
                        Logger.Print(new object[] { StringStore.StringTable.GetString568() });
                    }
                    return parm;
                } else if (token == TokenKind.LeftParen) {
                    TokenKind inner = EngineState.Context.NextToken();
                    if (inner == TokenKind.RegisterBC) {
                        if (EngineState.Context.Accept(')')) {
                            parm.First = OperandKind.IndirectBC;
                            return parm;
                        }
                    } else if (inner == TokenKind.RegisterDE) {
                        if (EngineState.Context.Accept(')')) {
                            parm.First = OperandKind.IndirectDE;
                            return parm;
                        }
                    } else if (inner == TokenKind.RegisterHL) {
                        if (EngineState.Context.Accept(')')) {
                            parm.First = OperandKind.IndirectHL;
                            return parm;
                        }
                    } else if (inner == TokenKind.RegisterSP) {
                        if (EngineState.Context.Accept(')')) {
                            parm.First = OperandKind.IndirectSP;
                            return parm;
                        }
                    } else if (inner == TokenKind.RegisterIX || inner == TokenKind.RegisterIY) {
                        long offset = 0L;
                        TokenKind next = EngineState.Context.NextToken();
                        if (next == TokenKind.Plus || next == TokenKind.Minus) {
                            offset = EngineState.Context.Evaluate(false);
                            // Example: an L token followed by 3 gives an offset of -3, which the
                            // masking below stores as 253.
                            if (next == TokenKind.Minus) {
                                offset = -offset;
                            }
                            next = EngineState.Context.NextToken();
                        }
                        // Only the low eight bits of the displacement are kept and no range check
                        // is made here, so 300 would be stored as 44.
                        if (next == TokenKind.RightParen && EngineState.Context.LineNumber == start) {
                            parm.FirstValue = (ushort)(offset & 255L);
                            // dP yields OperandKind.IndexedIX and dp yields m; the encoders place FirstValue as
                            // byte 2 of the instruction for these kinds.
                            if (inner == TokenKind.RegisterIX) {
                                parm.First = OperandKind.IndexedIX;
                            }
                            if (inner == TokenKind.RegisterIY) {
                                parm.First = OperandKind.IndexedIY;
                            }
                            return parm;
                        }
                    } else if ((inner == TokenKind.Number || inner == TokenKind.Identifier) && EngineState.Context.LineNumber == start) {
                        EngineState.Context.UngetToken();
                        long address = EngineState.Context.Evaluate(false);
                        inner = EngineState.Context.NextToken();
                        if (inner == TokenKind.RightParen && EngineState.Context.LineNumber == start) {
                            parm.FirstValue = (ushort)(address & 65535L);
                            parm.First = OperandKind.Address;
                            return parm;
                        }
                    }
                } else {
                    // Unbracketed register tokens map one-to-one onto OperandKind values with no
                    // value attached. Any token not listed, and any bracketed form whose closing
                    // check failed, falls through to the p error.
                    switch (token) {
                        case TokenKind.RegisterAF:
                            parm.First = OperandKind.AF;
                            return parm;
                        case TokenKind.RegisterBC:
                            parm.First = OperandKind.BC;
                            return parm;
                        case TokenKind.RegisterDE:
                            parm.First = OperandKind.DE;
                            return parm;
                        case TokenKind.RegisterHL:
                            parm.First = OperandKind.HL;
                            return parm;
                        case TokenKind.RegisterIX:
                            parm.First = OperandKind.IX;
                            return parm;
                        case TokenKind.RegisterIY:
                            parm.First = OperandKind.IY;
                            return parm;
                        case TokenKind.RegisterSP:
                            parm.First = OperandKind.SP;
                            return parm;
                        case TokenKind.IndirectBC:
                            parm.First = OperandKind.IndirectBC;
                            return parm;
                        case TokenKind.IndirectDE:
                            parm.First = OperandKind.IndirectDE;
                            return parm;
                        case TokenKind.IndirectHL:
                            parm.First = OperandKind.IndirectHL;
                            return parm;
                        case TokenKind.IndirectSP:
                            parm.First = OperandKind.IndirectSP;
                            return parm;
                        case TokenKind.RegisterA:
                            parm.First = OperandKind.A;
                            return parm;
                        case TokenKind.dt:
                            parm.First = OperandKind.Unused;
                            return parm;
                        case TokenKind.RegisterB:
                            parm.First = OperandKind.B;
                            return parm;
                        case TokenKind.RegisterC:
                            parm.First = OperandKind.C;
                            return parm;
                        case TokenKind.RegisterD:
                            parm.First = OperandKind.D;
                            return parm;
                        case TokenKind.RegisterE:
                            parm.First = OperandKind.E;
                            return parm;
                        case TokenKind.RegisterH:
                            parm.First = OperandKind.H;
                            return parm;
                        case TokenKind.RegisterL:
                            parm.First = OperandKind.L;
                            return parm;
                        case TokenKind.RegisterI:
                            parm.First = OperandKind.I;
                            return parm;
                        case TokenKind.RegisterIXL:
                            parm.First = OperandKind.IXL;
                            return parm;
                        case TokenKind.RegisterIXH:
                            parm.First = OperandKind.IXH;
                            return parm;
                        case TokenKind.RegisterIYL:
                            parm.First = OperandKind.IYL;
                            return parm;
                        case TokenKind.RegisterIYH:
                            parm.First = OperandKind.IYH;
                            return parm;
                        case TokenKind.RegisterR:
                            parm.First = OperandKind.R;
                            return parm;
                    }
                }
            }
            // Single failure exit. Kind p is what ParseOperandPair tests to stop before trying a
            // second operand.
            parm.First = OperandKind.Error;
            Logger.Print(new object[] { StringStore.StringTable.GetString529() });
            return parm;
        }

        /// <summary>
        /// Reads one or two operands and merges them into one m: A and FirstValue describe the first
        /// operand, a and SecondValue the second. With one operand, a stays OperandKind.None, which
        /// single-operand encoders test to reject extra operands and which the two-kind tables use
        /// as a column index.
        /// </summary>
        private OperandPair ParseOperandPair() {
            OperandPair first;
            OperandPair second = new OperandPair();
            OperandPair pair = new OperandPair();
            // The presets ensure that a one-operand or failed parse still returns a defined second
            // kind and a value of zero.
            pair.First = OperandKind.None; pair.FirstValue = 0; pair.Second = OperandKind.None; pair.SecondValue = 0;
            int start = EngineState.Context.LineNumber;
            first = this.ParseOperand();
            // A failed first operand is returned at once with kind p, already logged, so no second
            // operand is attempted.
            if (first.First == OperandKind.Error) {
                return first;
            }
            TokenKind token = EngineState.Context.NextToken();
            // A second operand is read only if LineNumber still equals its value from before the first
            // operand, and either this token is Comma or Context.LastKind is dQ. Otherwise Context.UngetToken() is
            // called and the first operand is returned alone.
            if (EngineState.Context.LineNumber != start || token != TokenKind.Comma && EngineState.Context.LastKind != TokenKind.RegisterSP) {
                EngineState.Context.UngetToken();
                return first;
            }
            // When Context.LastKind is dQ, the second operand is set to kind N with value 0 without
            // calling ParseOperand again.
            if (EngineState.Context.LastKind == TokenKind.RegisterSP) {
                second.First = OperandKind.SP;
                second.FirstValue = 0;
            } else {
                second = this.ParseOperand();
            }
            // The second operand's kind and value move into a and SecondValue; the second parse's own a and
            // SecondValue are discarded.
            pair.First = first.First;
            pair.FirstValue = first.FirstValue;
            pair.Second = second.First;
            pair.SecondValue = second.FirstValue;
            return pair;
        }

        /// <summary>
        /// Encodes the load statement from the operand pair. Pairs whose kinds both lie in 0..12
        /// are looked up in loadOpcodes. All other pairs go through a nested switch on the first
        /// kind and then the second, where values are ORed into fixed bases. A pair matched in
        /// neither place logs an error and returns Length -1.
        /// </summary>
        private MachineCode EncodeLoad() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            // Example: kinds 2 and 5 read loadOpcodes[2 * 13 + 5], index 31, which holds 76 as a
            // one-byte code. A zero entry does not fall into the switch; it goes straight to the
            // error at the end.
            if ((int)parm.First >= 0 && (int)parm.First <= 12 && (int)parm.Second >= 0 && (int)parm.Second <= 12) {
                seq.Bytes = loadOpcodes[(int)parm.First * 13 + (int)parm.Second];
                if (seq.Bytes != 0u) {
                    seq.Length = 1;
                    // A nonzero second byte makes the code two bytes long; for example, 24557 is
                    // 0x5FED and is emitted as 0xED, then 0x5F.
                    if ((seq.Bytes & 65280u) != 0u) {
                        seq.Length++;
                    }
                    return seq;
                }
            } else {
                // Reached when either kind lies outside 0..12. Each inner case fixes the byte
                // count that Emit will write, and an unmatched inner case breaks out to the
                // error.
                switch (parm.First) {
                    case OperandKind.A:
                        switch (parm.Second) {
                            case OperandKind.IndirectBC:
                                seq.Bytes = 10u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndirectDE:
                                seq.Bytes = 26u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndirectHL:
                                seq.Bytes = 126u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                // Displacement form: the two base bytes come first and the low
                                // byte of SecondValue goes into byte 2, so 32477 (0x7EDD) with displacement
                                // 5 becomes 0x057EDD, emitted as 0xDD, 0x7E, 0x05.
                                seq.Bytes = 32477u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 32509u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                // Immediate form: only the low byte of SecondValue follows the one-byte
                                // base, so 0x1234 gives 0x343E; no range check is made.
                                seq.Bytes = 62u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                            case OperandKind.Address:
                                // Address form: SecondValue's low byte moves to byte 1 and its high byte to
                                // byte 2, so address 0x4000 gives 0x40003A, emitted as 0x3A, 0x00,
                                // 0x40.
                                seq.Bytes = 58u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                        }
                        break;
                    // The register cases B through d all follow one pattern: the bracketed l kind
                    // as one byte, the two displacement kinds with SecondValue in byte 2, and an immediate
                    // with SecondValue's low byte in byte 1. Only the base values differ.
                    case OperandKind.B:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 70u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 18141u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 18173u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 6u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.C:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 78u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 20189u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 20221u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 14u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.D:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 86u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 22237u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 22269u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 22u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.E:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 94u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 24285u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 24317u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 30u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.H:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 102u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 26333u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 26365u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 38u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.L:
                        switch (parm.Second) {
                            case OperandKind.IndirectHL:
                                seq.Bytes = 110u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IndexedIX:
                                seq.Bytes = 28381u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.IndexedIY:
                                seq.Bytes = 28413u | (parm.SecondValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 46u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.IXL:
                        // These four first kinds accept only an immediate, whose low byte is
                        // placed after the two-byte base, making three bytes.
                        if (parm.Second == OperandKind.Immediate) {
                            seq.Bytes = 11997u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.IXH:
                        if (parm.Second == OperandKind.Immediate) {
                            seq.Bytes = 9949u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.IYL:
                        if (parm.Second == OperandKind.Immediate) {
                            seq.Bytes = 12029u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.IYH:
                        if (parm.Second == OperandKind.Immediate) {
                            seq.Bytes = 9981u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.BC:
                        switch (parm.Second) {
                            case OperandKind.Immediate:
                                // A 16-bit immediate after a one-byte base: 0xABCD gives 0xABCD01,
                                // emitted as 0x01, 0xCD, 0xAB.
                                seq.Bytes = 1u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Address:
                                // With a two-byte base the address is shifted by 16 rather than 8,
                                // giving four bytes: 19437 (0x4BED) with address 0x1234 becomes
                                // 0x12344BED.
                                seq.Bytes = 19437u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.DE:
                        switch (parm.Second) {
                            case OperandKind.Immediate:
                                seq.Bytes = 17u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Address:
                                seq.Bytes = 23533u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.HL:
                        switch (parm.Second) {
                            case OperandKind.SP:
                                // This pair encodes only when EngineState.Sequence is 0, unlike
                                // the other Sequence checks in this file, which require a nonzero
                                // value; otherwise the case breaks out to the error.
                                if (EngineState.Sequence == 0) {
                                    seq.Bytes = 9709u;
                                    seq.Length = 2;
                                    return seq;
                                }
                                break;
                            case OperandKind.Immediate:
                                seq.Bytes = 33u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Address:
                                seq.Bytes = 42u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                        }
                        break;
                    // Kinds j and K take their immediate or address after a two-byte base, so both
                    // of their forms are four bytes long.
                    case OperandKind.IX:
                        switch (parm.Second) {
                            case OperandKind.Immediate:
                                seq.Bytes = 8669u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.Address:
                                seq.Bytes = 10973u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.IY:
                        switch (parm.Second) {
                            case OperandKind.Immediate:
                                seq.Bytes = 8701u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.Address:
                                seq.Bytes = 11005u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    // Kinds k and L as the first operand accept only kind a as the second, as a
                    // single byte.
                    case OperandKind.IndirectBC:
                        if (parm.Second == OperandKind.A) {
                            seq.Bytes = 2u;
                            seq.Length = 1;
                            return seq;
                        }
                        break;
                    case OperandKind.IndirectDE:
                        if (parm.Second == OperandKind.A) {
                            seq.Bytes = 18u;
                            seq.Length = 1;
                            return seq;
                        }
                        break;
                    // First kind l accepts the seven register kinds a, B, b, C, c, D and d as
                    // single-byte codes, or an immediate byte taken from SecondValue.
                    case OperandKind.IndirectHL:
                        switch (parm.Second) {
                            case OperandKind.A:
                                seq.Bytes = 119u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.B:
                                seq.Bytes = 112u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.C:
                                seq.Bytes = 113u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.D:
                                seq.Bytes = 114u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.E:
                                seq.Bytes = 115u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.H:
                                seq.Bytes = 116u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.L:
                                seq.Bytes = 117u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 54u | (parm.SecondValue & 255u) << 8;
                                seq.Length = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.IndexedIX:
                        switch (parm.Second) {
                            case OperandKind.A:
                                // For first kinds M and m the displacement belongs to the first
                                // operand, so FirstValue is used here instead of SecondValue.
                                seq.Bytes = 30685u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.B:
                                seq.Bytes = 28893u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.C:
                                seq.Bytes = 29149u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.D:
                                seq.Bytes = 29405u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.E:
                                seq.Bytes = 29661u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.H:
                                seq.Bytes = 29917u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.L:
                                seq.Bytes = 30173u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                // Both operands carry values here: displacement FirstValue goes into byte
                                // 2 and immediate SecondValue into byte 3, so displacement 2 and value 0x80
                                // with base 14045 (0x36DD) give 0x800236DD.
                                seq.Bytes = 14045u | (parm.FirstValue & 255u) << 16 | (parm.SecondValue & 255u) << 24;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.IndexedIY:
                        switch (parm.Second) {
                            case OperandKind.A:
                                seq.Bytes = 30717u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.B:
                                seq.Bytes = 28925u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.C:
                                seq.Bytes = 29181u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.D:
                                seq.Bytes = 29437u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.E:
                                seq.Bytes = 29693u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.H:
                                seq.Bytes = 29949u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.L:
                                seq.Bytes = 30205u | (parm.FirstValue & 255u) << 16;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 14077u | (parm.FirstValue & 255u) << 16 | (parm.SecondValue & 255u) << 24;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    // First kind N accepts three register kinds with fixed codes, a 16-bit
                    // immediate in three bytes, or a bracketed address in four.
                    case OperandKind.SP:
                        switch (parm.Second) {
                            case OperandKind.HL:
                                seq.Bytes = 249u;
                                seq.Length = 1;
                                return seq;
                            case OperandKind.IX:
                                seq.Bytes = 63965u;
                                seq.Length = 2;
                                return seq;
                            case OperandKind.IY:
                                seq.Bytes = 63997u;
                                seq.Length = 2;
                                return seq;
                            case OperandKind.Immediate:
                                seq.Bytes = 49u | (parm.SecondValue & 255u) << 8 | (parm.SecondValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.Address:
                                seq.Bytes = 31725u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                    // With an address as the first operand, the address is the first operand's
                    // value FirstValue. It is packed low byte first after a one- or two-byte base, the
                    // same way as the address loads above.
                    case OperandKind.Address:
                        switch (parm.Second) {
                            case OperandKind.A:
                                seq.Bytes = 50u | (parm.FirstValue & 255u) << 8 | (parm.FirstValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.BC:
                                seq.Bytes = 17389u | (parm.FirstValue & 255u) << 16 | (parm.FirstValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.DE:
                                seq.Bytes = 21485u | (parm.FirstValue & 255u) << 16 | (parm.FirstValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.HL:
                                seq.Bytes = 34u | (parm.FirstValue & 255u) << 8 | (parm.FirstValue & 65280u) << 8;
                                seq.Length = 3;
                                return seq;
                            case OperandKind.SP:
                                seq.Bytes = 29677u | (parm.FirstValue & 255u) << 16 | (parm.FirstValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.IX:
                                seq.Bytes = 8925u | (parm.FirstValue & 255u) << 16 | (parm.FirstValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                            case OperandKind.IY:
                                seq.Bytes = 8957u | (parm.FirstValue & 255u) << 16 | (parm.FirstValue & 65280u) << 16;
                                seq.Length = 4;
                                return seq;
                        }
                        break;
                }
            }
            // Reached by a zero table entry, an unmatched switch case or an unlisted first kind; A
            // is reset to 0 so no partial code is returned.
            Logger.Print(new object[] { StringStore.StringTable.GetString569() });
            seq.Bytes = 0u;
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Accepts exactly five ordered operand-kind pairs, each with a fixed one- or two-byte code
        /// and no operand values. Swapping the two operands of any pair does not match and logs an
        /// error.
        /// </summary>
        private MachineCode EncodeExchange() {
            MachineCode seq = new MachineCode();
            seq.Bytes = 0u;
            seq.Length = 0;
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            if (parm.First == OperandKind.AF && parm.Second == OperandKind.AF) {
                seq.Bytes = 8u;
                seq.Length = 1;
            } else if (parm.First == OperandKind.DE && parm.Second == OperandKind.HL) {
                seq.Bytes = 235u;
                seq.Length = 1;
            } else if (parm.First == OperandKind.IndirectSP && parm.Second == OperandKind.HL) {
                seq.Bytes = 227u;
                seq.Length = 1;
            } else if (parm.First == OperandKind.IndirectSP && parm.Second == OperandKind.IX) {
                seq.Bytes = 58333u;
                seq.Length = 2;
            } else if (parm.First == OperandKind.IndirectSP && parm.Second == OperandKind.IY) {
                seq.Bytes = 58365u;
                seq.Length = 2;
            } else {
                Logger.Print(new object[] { StringStore.StringTable.GetString570() });
                seq.Length = -1;
            }
            return seq;
        }

        /// <summary>
        /// Encodes a relative branch to a single immediate target. The offset is the target minus
        /// EngineState.Address + 2, the address just past this two-byte instruction, and the target
        /// has already been cut to 16 bits by ParseOperand.
        /// </summary>
        private MachineCode EncodeDjnz() {
            MachineCode seq = new MachineCode();
            seq.Bytes = 0u;
            int start = EngineState.Context.LineNumber;
            seq.Length = 0;
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            if (parm.First == OperandKind.Immediate) {
                // Example: with Limit 0x8000 (32768), target 0x8010 (32784) gives 32784 - 32770 =
                // 14, and target 0x7FF0 gives -18.
                int offset = parm.FirstValue - (EngineState.Address + 2);
                // The -128..127 range is enforced only when EngineState.Pass is 2; with any other
                // Phase an out-of-range offset is truncated to eight bits below.
                if (offset < -128 || offset > 127) {
                    if (EngineState.Pass == 2) {
                        // LineNumber is set back to its value from before the operand for the duration of
                        // Logger.Print and then restored, so processing continues from where
                        // parsing stopped.
                        int end = EngineState.Context.LineNumber;
                        EngineState.Context.LineNumber = start;
                        Logger.Print(new object[] { StringStore.StringTable.GetString571() });
                        EngineState.Context.LineNumber = end;
                        return seq;
                    }
                }
                // The offset keeps its low eight bits in byte 1: -18 & 255 is 238, so the result
                // is 0xEE10, emitted as 0x10, 0xEE.
                seq.Bytes = (uint)(16 | (offset & 255) << 8);
                seq.Length = 2;
            } else {
                // A non-immediate operand, including one that ParseOperand already reported, logs
                // this further message using the same LineNumber save and restore.
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(new object[] { StringStore.StringTable.GetString572() });
                EngineState.Context.LineNumber = end;
            }
            return seq;
        }

        /// <summary>
        /// Encodes a relative jump with an optional condition. A condition token picks the base
        /// code and must be followed by a comma. The target must then start with a d or Identifier token and
        /// is turned into an offset from EngineState.Address + 2, as in EncodeDjnz.
        /// </summary>
        private MachineCode EncodeJr() {
            bool conditional = false;
            MachineCode seq = new MachineCode();
            seq.Bytes = 0u;
            seq.Length = -1;
            int start = EngineState.Context.LineNumber;
            // Four tokens act as conditions, with bases 56, 48, 40 and 32. For any other token,
            // Context.UngetToken() is called and the unconditional base 24 is used.
            TokenKind token = EngineState.Context.NextToken();
            switch (token) {
                case TokenKind.RegisterC:
                    seq.Bytes = 56u;
                    conditional = true;
                    break;
                case TokenKind.ConditionNC:
                    seq.Bytes = 48u;
                    conditional = true;
                    break;
                case TokenKind.ConditionZ:
                    seq.Bytes = 40u;
                    conditional = true;
                    break;
                case TokenKind.ConditionNZ:
                    seq.Bytes = 32u;
                    conditional = true;
                    break;
                default:
                    EngineState.Context.UngetToken();
                    seq.Bytes = 24u;
                    break;
            }
            // A condition with no comma after it is an error; Length is still -1 here, so nothing is
            // emitted.
            if (conditional && !EngineState.Context.Accept(',')) {
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(new object[] { StringStore.StringTable.GetString573() });
                EngineState.Context.LineNumber = end;
                return seq;
            }
            token = EngineState.Context.NextToken();
            // The target is taken from Context.Evaluate(false) directly rather than through ParseOperand,
            // so it is not cut to 16 bits before the subtraction; the long difference is then cast
            // to int.
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                int offset = (int)(EngineState.Context.Evaluate(false) - (EngineState.Address + 2));
                // As in EncodeDjnz, the range check applies only when EngineState.Pass is 2.
                // Example: Limit 100 and target 90 give 90 - 102 = -12, stored as 244 in byte 1.
                if (EngineState.Pass == 2) {
                    if (offset > 127 || offset < -128) {
                        int end = EngineState.Context.LineNumber;
                        EngineState.Context.LineNumber = start;
                        Logger.Print(new object[] { StringStore.StringTable.GetString574() });
                        EngineState.Context.LineNumber = end;
                        return seq;
                    }
                }
                // The offset is ORed into byte 1 on top of the base already chosen, so conditional
                // and plain jumps share this path.
                seq.Bytes |= (uint)((offset & 255) << 8);
                seq.Length = 2;
            } else {
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(new object[] { StringStore.StringTable.GetString575() });
                EngineState.Context.LineNumber = end;
            }
            return seq;
        }

        /// <summary>
        /// Single-operand increment. A second operand is rejected, then incOpcodes is indexed by
        /// the first kind. Zero entries are either the displacement kinds M and m, built from FirstValue,
        /// or errors.
        /// </summary>
        private MachineCode EncodeInc() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Bytes = 0u;
            seq.Length = -1;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString576() });
                seq.Bytes = 0u;
                seq.Length = -1;
                return seq;
            }
            // Example: first kind 1 reads incOpcodes[1] = 4, one byte; kind 9 reads 11485
            // (0x2CDD), whose nonzero high byte makes it two bytes.
            if (parm.First == OperandKind.Error) return seq;
            uint code = incOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        // 13533 is 0x34DD, and the displacement from FirstValue fills byte 2, so
                        // displacement 0xFE gives 0xFE34DD.
                        seq.Bytes = 13533u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        break;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 13565u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        break;
                    default:
                        Logger.Print(new object[] { StringStore.StringTable.GetString577() });
                        seq.Length = -1;
                        break;
                }
                return seq;
            }
            // The cast to ushort keeps the two low bytes; no entry in incOpcodes is longer than
            // two bytes.
            seq.Bytes = (ushort)code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Follows the same steps as EncodeInc, using decOpcodes and the displacement bases 13789
        /// and 13821, with the same rules for a second operand, zero entries and one- versus
        /// two-byte codes.
        /// </summary>
        private MachineCode EncodeDec() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString578() });
                seq.Length = -1;
                return seq;
            }
            if (parm.First == OperandKind.Error) return seq;
            uint code = decOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 13789u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        break;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 13821u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        break;
                    default:
                        Logger.Print(new object[] { StringStore.StringTable.GetString579() });
                        seq.Length = -1;
                        break;
                }
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Tries the operand shapes in order: a lone immediate, then the extended pairs allowed
        /// when EngineState.Sequence is nonzero, then a 29 by 29 table indexed by both kinds, and
        /// finally a displacement or immediate second operand after a first operand of kind a.
        /// </summary>
        private MachineCode EncodeAdd() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            // A lone immediate uses the first operand's value FirstValue as the byte after 198 (0xC6), so
            // 5 gives 0x05C6.
            if (parm.First == OperandKind.Immediate && parm.Second == OperandKind.None) {
                seq.Bytes = 198u | (parm.FirstValue & 255u) << 8;
                seq.Length = 2;
                return seq;
            }
            // These six pairs exist only when EngineState.Sequence is nonzero; with Sequence 0
            // they continue to the table lookup.
            if (EngineState.Sequence != 0) {
                if (parm.First == OperandKind.HL && parm.Second == OperandKind.A) {
                    seq.Bytes = 12781u;
                    seq.Length = 2;
                    return seq;
                }
                if (parm.First == OperandKind.DE && parm.Second == OperandKind.A) {
                    seq.Bytes = 13037u;
                    seq.Length = 2;
                    return seq;
                }
                if (parm.First == OperandKind.BC && parm.Second == OperandKind.A) {
                    seq.Bytes = 13293u;
                    seq.Length = 2;
                    return seq;
                }
                if (parm.First == OperandKind.HL && parm.Second == OperandKind.Immediate) {
                    // A 16-bit immediate from the second operand follows the two-byte base, low
                    // byte first: value 0x0100 with 13549 (0x34ED) gives 0x010034ED.
                    seq.Bytes = 13549u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                    seq.Length = 4;
                    return seq;
                }
                if (parm.First == OperandKind.DE && parm.Second == OperandKind.Immediate) {
                    seq.Bytes = 13805u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                    seq.Length = 4;
                    return seq;
                }
                if (parm.First == OperandKind.BC && parm.Second == OperandKind.Immediate) {
                    seq.Bytes = 14061u | (parm.SecondValue & 255u) << 16 | (parm.SecondValue & 65280u) << 16;
                    seq.Length = 4;
                    return seq;
                }
            }
            // The table is skipped only for kind a with no second operand. Every other pair is
            // looked up at row first kind, column second kind.
            if (parm.First != OperandKind.A || parm.Second != OperandKind.None) {
                // Index is first * 29 + second; for example, kinds 0 and 22 give index 22, which
                // holds 134, a one-byte code.
                uint code = addOpcodes[(int)parm.First * 29 + (int)parm.Second];
                if (code != 0u) {
                    seq.Bytes = code;
                    seq.Length = 1;
                    if ((code & 65280u) != 0u) {
                        seq.Length = 2;
                    }
                    return seq;
                }
                // If the table entry is zero and the first kind is a, the displacement and
                // immediate forms take their value from the second operand's SecondValue.
                if (parm.First == OperandKind.A) {
                    switch (parm.Second) {
                        case OperandKind.IndexedIX:
                            seq.Bytes = 34525u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        case OperandKind.IndexedIY:
                            seq.Bytes = 34557u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        case OperandKind.Immediate:
                            seq.Bytes = 198u | (parm.SecondValue & 255u) << 8;
                            seq.Length = 2;
                            return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString580() });
            seq.Bytes = 0u;
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Same order of attempts as EncodeAdd without the Sequence-gated pairs: a lone immediate,
        /// then adcOpcodes at first * 29 + second, then displacement or immediate second operands
        /// after a first operand of kind a.
        /// </summary>
        private MachineCode EncodeAdc() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            if (parm.First == OperandKind.Immediate && parm.Second == OperandKind.None) {
                seq.Bytes = 206u | (parm.FirstValue & 255u) << 8;
                seq.Length = 2;
                return seq;
            }
            if (parm.First != OperandKind.A || parm.Second != OperandKind.None) {
                uint code = adcOpcodes[(int)parm.First * 29 + (int)parm.Second];
                if (code != 0u) {
                    seq.Bytes = code;
                    seq.Length = 1;
                    if ((code & 65280u) != 0u) {
                        seq.Length = 2;
                    }
                    return seq;
                }
                if (parm.First == OperandKind.A) {
                    switch (parm.Second) {
                        case OperandKind.IndexedIX:
                            seq.Bytes = 36573u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        case OperandKind.IndexedIY:
                            seq.Bytes = 36605u | (parm.SecondValue & 255u) << 16;
                            seq.Length = 3;
                            return seq;
                        case OperandKind.Immediate:
                            seq.Bytes = 206u | (parm.SecondValue & 255u) << 8;
                            seq.Length = 2;
                            return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString581() });
            seq.Length = -1;
            seq.Bytes = 0u;
            return seq;
        }

        /// <summary>
        /// One-operand form only. A second operand is rejected first, and then the code comes from
        /// an immediate, the subOpcodes entry for the first kind, or a displacement form.
        /// </summary>
        private MachineCode EncodeSub() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString582() });
                seq.Length = -1;
                return seq;
            }
            // parm.Second is already known to be OperandKind.None here, so only the first kind is tested;
            // immediate 0x20 gives 0x20D6.
            if (parm.First == OperandKind.Immediate && parm.Second == OperandKind.None) {
                seq.Bytes = 214u | (parm.FirstValue & 255u) << 8;
                seq.Length = 2;
                return seq;
            }
            if (parm.First == OperandKind.Error) return seq;
            uint code = subOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 38621u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 38653u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString583() });
                seq.Length = -1;
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Accepts three shapes: a lone immediate; a first operand of kind a followed by a
        /// register, displacement or immediate; and a first operand of kind J followed by one of
        /// four kinds with fixed two-byte codes. sbcOpcodes is indexed by the second kind, unlike
        /// the single-operand tables.
        /// </summary>
        private MachineCode EncodeSbc() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Bytes = 0u;
            seq.Length = -1;
            if (parm.First == OperandKind.Immediate && parm.Second == OperandKind.None) {
                seq.Bytes = 222u | (parm.FirstValue & 255u) << 8;
                seq.Length = 2;
                return seq;
            }
            // parm.Second must not be the empty marker, so kind a on its own does not enter this branch
            // and ends at the error.
            if (parm.First == OperandKind.A && parm.Second != OperandKind.None) {
                if (parm.Second == OperandKind.Error) return seq;
                uint code = sbcOpcodes[(int)parm.Second];
                if (code != 0u) {
                    seq.Bytes = code;
                    seq.Length = 1;
                    if ((code & 65280u) != 0u) {
                        seq.Length = 2;
                    }
                    return seq;
                }
                switch (parm.Second) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 40669u | (parm.SecondValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 40701u | (parm.SecondValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.Immediate:
                        seq.Bytes = 222u | (parm.SecondValue & 255u) << 8;
                        seq.Length = 2;
                        return seq;
                }
            } else if (parm.First == OperandKind.HL) {
                switch (parm.Second) {
                    case OperandKind.BC:
                        seq.Bytes = 17133u;
                        seq.Length = 2;
                        return seq;
                    case OperandKind.DE:
                        seq.Bytes = 21229u;
                        seq.Length = 2;
                        return seq;
                    case OperandKind.HL:
                        seq.Bytes = 25325u;
                        seq.Length = 2;
                        return seq;
                    case OperandKind.SP:
                        seq.Bytes = 29421u;
                        seq.Length = 2;
                        return seq;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString584() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// andOpcodes is indexed by the first kind after any second operand is rejected. On a zero
        /// entry, M and m take their displacement from FirstValue, an immediate takes its low byte from FirstValue,
        /// and anything else is an error.
        /// </summary>
        private MachineCode EncodeAnd() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString585() });
                seq.Length = -1;
                return seq;
            }
            if (parm.First == OperandKind.Error) return seq;
            uint code = andOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 42717u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 42749u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.Immediate:
                        seq.Bytes = 230u | (parm.FirstValue & 255u) << 8;
                        seq.Length = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString586() });
                seq.Length = -1;
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using xorOpcodes and its own bases; immediate 0x0F gives
        /// 0x0FEE.
        /// </summary>
        private MachineCode EncodeXor() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString587() });
                seq.Length = -1;
                return seq;
            }
            if (parm.First == OperandKind.Error) return seq;
            uint code = xorOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 44765u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 44797u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.Immediate:
                        seq.Bytes = 238u | (parm.FirstValue & 255u) << 8;
                        seq.Length = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString588() });
                seq.Length = -1;
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using orOpcodes; immediate 1 gives 0x01F6.
        /// </summary>
        private MachineCode EncodeOr() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.Second != OperandKind.None) {
                Logger.Print(new object[] { StringStore.StringTable.GetString589() });
                seq.Length = -1;
                return seq;
            }
            if (parm.First == OperandKind.Error) return seq;
            uint code = orOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 46813u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 46845u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.Immediate:
                        seq.Bytes = 246u | (parm.FirstValue & 255u) << 8;
                        seq.Length = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString590() });
                seq.Length = -1;
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Like EncodeAnd, but with no check on the second operand: whatever ParseOperandPair
        /// placed in a is ignored, and only the first kind selects the code.
        /// </summary>
        private MachineCode EncodeCp() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.First == OperandKind.Error) return seq;
            uint code = cpOpcodes[(int)parm.First];
            if (code == 0u) {
                switch (parm.First) {
                    case OperandKind.IndexedIX:
                        seq.Bytes = 48861u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.IndexedIY:
                        seq.Bytes = 48893u | (parm.FirstValue & 255u) << 16;
                        seq.Length = 3;
                        return seq;
                    case OperandKind.Immediate:
                        seq.Bytes = 254u | (parm.FirstValue & 255u) << 8;
                        seq.Length = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString591() });
                seq.Length = -1;
                return seq;
            }
            seq.Bytes = code;
            seq.Length = 1;
            if ((code & 65280u) != 0u) {
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Looks up pushOpcodes by the first kind. A zero entry is valid only for an immediate,
        /// which gives a four-byte code; any other zero entry logs an error and leaves Length at -1.
        /// </summary>
        private MachineCode EncodePush() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.First == OperandKind.Error) return seq;
            uint code = pushOpcodes[(int)parm.First];
            if (code == 0u) {
                if (parm.First == OperandKind.Immediate) {
                    // This immediate is packed high byte first: 0x1234 with base 35565 (0x8AED)
                    // gives 0x34128AED, emitted as 0xED, 0x8A, 0x12, 0x34. That is the reverse of
                    // the order used for the other 16-bit operands in this file.
                    seq.Bytes = 35565u | (parm.FirstValue & 255u) << 24 | (parm.FirstValue & 65280u) << 8;
                    seq.Length = 4;
                    return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString592() });
            } else {
                seq.Bytes = code;
                seq.Length = 1;
                if ((code & 65280u) != 0u) {
                    seq.Length = 2;
                }
            }
            return seq;
        }

        /// <summary>
        /// Table lookup only: popOpcodes by first kind, one or two bytes depending on the high
        /// byte, and an error for a zero entry.
        /// </summary>
        private MachineCode EncodePop() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.First == OperandKind.Error) return seq;
            uint code = popOpcodes[(int)parm.First];
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString593() });
            } else {
                seq.Bytes = code;
                seq.Length = 1;
                if ((code & 65280u) != 0u) {
                    seq.Length = 2;
                }
            }
            return seq;
        }

        /// <summary>
        /// Encodes a return that is either unconditional or guarded by one of eight condition
        /// tokens. If LineNumber changes across the Context.NextToken() call, Context.UngetToken() is called and the single
        /// byte 201 is returned without examining the token.
        /// </summary>
        private MachineCode EncodeRet() {
            MachineCode seq = new MachineCode();
            seq.Length = -1;
            seq.Bytes = 0u;
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber != start) {
                EngineState.Context.UngetToken();
                seq.Bytes = 201u;
                seq.Length = 1;
                return seq;
            }
            // Each condition token maps to one of the eight single-byte codes from 192 to 248 in
            // steps of 8.
            switch (token) {
                case TokenKind.ConditionNZ:
                    seq.Bytes = 192u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionZ:
                    seq.Bytes = 200u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionNC:
                    seq.Bytes = 208u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.RegisterC:
                    seq.Bytes = 216u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionPE:
                    seq.Bytes = 232u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionPO:
                    seq.Bytes = 224u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionP:
                    seq.Bytes = 240u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.ConditionM:
                    seq.Bytes = 248u;
                    seq.Length = 1;
                    return seq;
            }
            // An unrecognised token with LineNumber unchanged calls Context.UngetToken() and logs an error.
            EngineState.Context.UngetToken();
            Logger.Print(new object[] { StringStore.StringTable.GetString594() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Three shapes: an absolute target, a bracketed indirect target, and a condition, comma
        /// and target. A d or Identifier token starts the absolute form; otherwise a true Context.Accept(',')
        /// selects the conditional form and a false one the bracketed form.
        /// </summary>
        private MachineCode EncodeJp() {
            MachineCode seq = new MachineCode();
            seq.Length = -1;
            seq.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                // Only the low 16 bits of the long are used: address 0x1234 gives 195 | 0x3400 |
                // 0x120000 = 0x1234C3, emitted as 0xC3, 0x34, 0x12.
                seq.Bytes = 195u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                seq.Length = 3;
                return seq;
            }
            if (!EngineState.Context.Accept(',')) {
                // Bracketed form: after token K, the inner token must be followed by a true
                // Context.Accept(')'), and it picks a one- or two-byte code that carries no operand
                // value.
                if (token == TokenKind.LeftParen) {
                    TokenKind target = EngineState.Context.NextToken();
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.RegisterHL:
                                seq.Bytes = 233u;
                                seq.Length = 1;
                                return seq;
                            case TokenKind.RegisterIX:
                                seq.Bytes = 59869u;
                                seq.Length = 2;
                                // A second Context.Accept(')') call follows the two-byte forms; its
                                // result is ignored, so the code is returned either way.
                                EngineState.Context.Accept(')');
                                return seq;
                            case TokenKind.RegisterIY:
                                seq.Bytes = 59901u;
                                seq.Length = 2;
                                EngineState.Context.Accept(')');
                                return seq;
                            case TokenKind.RegisterC:
                                seq.Bytes = 39149u;
                                seq.Length = 2;
                                EngineState.Context.Accept(')');
                                return seq;
                        }
                    }
                }
            } else {
                // Conditional form: the address is obtained before the condition token is checked.
                // Each condition selects a base from 194 to 250 in steps of 8, and the address is
                // packed low byte first as in the plain form.
                long address = EngineState.Context.Evaluate(false);
                switch (token) {
                    case TokenKind.ConditionNZ:
                        seq.Bytes = 194u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionZ:
                        seq.Bytes = 202u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionNC:
                        seq.Bytes = 210u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.RegisterC:
                        seq.Bytes = 218u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionPE:
                        seq.Bytes = 234u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionPO:
                        seq.Bytes = 226u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionP:
                        seq.Bytes = 242u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionM:
                        seq.Bytes = 250u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    default:
                        // An unknown condition calls Context.UngetToken() and falls through to the error.
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString595() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Parses like the absolute and conditional forms of EncodeJp, with base 205 for the plain
        /// form and 196 to 252 for the conditions. There is no bracketed form, so everything else
        /// is an error.
        /// </summary>
        private MachineCode EncodeCall() {
            MachineCode seq = new MachineCode();
            seq.Length = -1;
            seq.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                seq.Bytes = 205u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                seq.Length = 3;
                return seq;
            }
            if (EngineState.Context.Accept(',')) {
                long address = EngineState.Context.Evaluate(false);
                switch (token) {
                    case TokenKind.ConditionNZ:
                        seq.Bytes = 196u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionZ:
                        seq.Bytes = 204u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionNC:
                        seq.Bytes = 212u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.RegisterC:
                        seq.Bytes = 220u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionPE:
                        seq.Bytes = 236u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionPO:
                        seq.Bytes = 228u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionP:
                        seq.Bytes = 244u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    case TokenKind.ConditionM:
                        seq.Bytes = 252u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.Length = 3;
                        return seq;
                    default:
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString596() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Accepts only one of the eight multiples of 8 from 0 to 56; the one-byte code is 199 plus
        /// the value, so 24 gives 223.
        /// </summary>
        private MachineCode EncodeRst() {
            MachineCode seq = new MachineCode();
            // Length starts at 1 so the matching cases only need to set A; the failure path resets it
            // to -1.
            seq.Length = 1;
            seq.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long vector = EngineState.Context.Evaluate(false);
                switch (vector) {
                    case 0L:
                        seq.Bytes = 199u;
                        return seq;
                    case 8L:
                        seq.Bytes = 207u;
                        return seq;
                    case 16L:
                        seq.Bytes = 215u;
                        return seq;
                    case 24L:
                        seq.Bytes = 223u;
                        return seq;
                    case 32L:
                        seq.Bytes = 231u;
                        return seq;
                    case 40L:
                        seq.Bytes = 239u;
                        return seq;
                    case 48L:
                        seq.Bytes = 247u;
                        return seq;
                    case 56L:
                        seq.Bytes = 255u;
                        return seq;
                }
            } else {
                // A token that does not start an expression calls Context.UngetToken() and reports the same
                // error as an unlisted value.
                EngineState.Context.UngetToken();
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString597() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Requires a true Context.Accept('(') first. Inside the bracket, a du token leads to the
        /// register-source forms, and anything else is treated as a port expression for the
        /// two-byte immediate-port form.
        /// </summary>
        private MachineCode EncodeOut() {
            MachineCode seq = new MachineCode();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (EngineState.Context.Accept('(')) {
                TokenKind token = EngineState.Context.NextToken();
                if (token == TokenKind.RegisterC) {
                    // After ')' and ',' succeed, the source register token picks one fixed
                    // two-byte code; no operand value is encoded.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',')) {
                        token = EngineState.Context.NextToken();
                        switch (token) {
                            case TokenKind.RegisterA:
                                seq.Bytes = 31213u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterB:
                                seq.Bytes = 16877u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterC:
                                seq.Bytes = 18925u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterD:
                                seq.Bytes = 20973u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterE:
                                seq.Bytes = 23021u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterH:
                                seq.Bytes = 25069u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterL:
                                seq.Bytes = 27117u;
                                seq.Length = 2;
                                return seq;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    long port = EngineState.Context.Evaluate(false);
                    // Ports outside 0..255 log their own error and return with Length -1 before the
                    // closing bracket is checked.
                    if (port < 0L || port > 255L) {
                        Logger.Print(new object[] { StringStore.StringTable.GetString598() });
                        return seq;
                    }
                    // The source after the comma must be the aF token; port 0xFE gives 211 |
                    // 0xFE00 = 0xFED3.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',') && EngineState.Context.NextToken() == TokenKind.RegisterA) {
                        seq.Bytes = 211u | (uint)(port << 8);
                        seq.Length = 2;
                        return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString599() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// Takes the destination TokenKind first, then requires ',' and '('. A du token inside the
        /// bracket selects a two-byte code by destination; otherwise, for A only, a port expression
        /// closed by ')' produces 219 followed by the port byte.
        /// </summary>
        private MachineCode EncodeIn() {
            MachineCode seq = new MachineCode();
            seq.Length = -1;
            seq.Bytes = 0u;
            TokenKind target = EngineState.Context.NextToken();
            if (EngineState.Context.Accept(',') && EngineState.Context.Accept('(')) {
                if (EngineState.Context.NextToken() == TokenKind.RegisterC) {
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.RegisterA:
                                seq.Bytes = 30957u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterB:
                                seq.Bytes = 16621u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterC:
                                seq.Bytes = 18669u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterD:
                                seq.Bytes = 20717u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterE:
                                seq.Bytes = 22765u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterH:
                                seq.Bytes = 24813u;
                                seq.Length = 2;
                                return seq;
                            case TokenKind.RegisterL:
                                seq.Bytes = 26861u;
                                seq.Length = 2;
                                return seq;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    // The port is not range-checked here. port << 8 is cast to uint and only two
                    // bytes are emitted, so only the port's low eight bits reach the output; for
                    // example, 0x1FE emits 0xDB, 0xFE.
                    long port = EngineState.Context.Evaluate(false);
                    if (EngineState.Context.Accept(')') && target == TokenKind.RegisterA) {
                        seq.Bytes = 219u | (uint)(port << 8);
                        seq.Length = 2;
                        return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString600() });
            seq.Length = -1;
            return seq;
        }

        /// <summary>
        /// The single operand must be an immediate of 0, 1 or 2, each with its own two-byte code.
        /// Anything else, including an operand that failed to parse, logs an error and returns Length
        /// -1.
        /// </summary>
        private MachineCode EncodeInterruptMode() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.First == OperandKind.Immediate) {
                switch (parm.FirstValue) {
                    case 0:
                        seq.Bytes = 18157u;
                        seq.Length = 2;
                        return seq;
                    case 1:
                        seq.Bytes = 22253u;
                        seq.Length = 2;
                        return seq;
                    case 2:
                        seq.Bytes = 24301u;
                        seq.Length = 2;
                        return seq;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString601() });
            return seq;
        }

        /// <summary>
        /// Shared by the eight shift and rotate statements, each passing its own 29-entry table
        /// indexed by the first kind. Entries whose top byte is zero are emitted as two bytes.
        /// Entries with a nonzero top byte are four-byte displacement templates whose byte 2 is
        /// zero, ready for the displacement from FirstValue.
        /// </summary>
        private MachineCode EncodeCbOperation(uint[] opcodes) {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            if (parm.First == OperandKind.Error) return seq;
            uint code = opcodes[(int)parm.First];
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString602() });
                return seq;
            }
            // Length is set to 2 for all other entries, e.g. 1995 (0x07CB) emits 0xCB, 0x07; only the
            // top-byte test below can raise it to 4.
            seq.Length = 2;
            seq.Bytes = code;
            // Example: rlcOpcodes[23] is 100715485, i.e. 0x0600CBDD; displacement 4 gives
            // 0x0604CBDD, emitted as 0xDD, 0xCB, 0x04, 0x06.
            if ((code & 4278190080u) != 0u) {
                seq.Bytes = code | (parm.FirstValue & 255u) << 16;
                seq.Length = 4;
            }
            return seq;
        }

        /// <summary>
        /// Shared by the three bit-number statements. The first operand's value FirstValue is the bit
        /// number and selects a 29-entry row; the second operand's kind selects the column, and its
        /// value SecondValue supplies any displacement.
        /// </summary>
        private MachineCode EncodeBitOperation(uint[] opcodes) {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = -1;
            seq.Bytes = 0u;
            // Bit numbers above 7 give code 0 and the error, as do a missing or failed second operand
            // and negative values, which the
            // ushort cast in ParseOperand turns into large ones. Example: bit 3 with kind 22 reads
            // index 3 * 29 + 22 = 109 of the bit table, 24267 (0x5ECB), emitted as 0xCB, 0x5E.
            uint code = parm.FirstValue <= 7 && parm.Second > OperandKind.None && parm.Second < OperandKind.Error ? opcodes[parm.FirstValue * 29 + (int)parm.Second] : 0u;
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString602() });
                return seq;
            }
            seq.Length = 2;
            seq.Bytes = code;
            if ((code & 4278190080u) != 0u) {
                seq.Bytes = code | (parm.SecondValue & 255u) << 16;
                seq.Length = 4;
            }
            return seq;
        }

        /// <summary>
        /// Reached only when EngineState.Sign is nonzero. The first operand must be an immediate
        /// register number. The second is either kind a, giving a three-byte form, or an immediate,
        /// giving a four-byte form with the register byte followed by the value byte.
        /// </summary>
        private MachineCode EncodeNextReg() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = 3;
            seq.Bytes = 0u;
            if (parm.First != OperandKind.Immediate || (parm.Second != OperandKind.A && parm.Second != OperandKind.Immediate)) {
                Logger.Print(new object[] { StringStore.StringTable.GetString603() });
                seq.Bytes = 37357u;
                seq.Length = 3;
                return seq;
            }
            if (parm.Second == OperandKind.A) {
                // 37613 is 0x92ED, so register 7 gives 0x0792ED, emitted as 0xED, 0x92, 0x07.
                seq.Bytes = 37613u | (parm.FirstValue & 255u) << 16;
                seq.Length = 3;
                return seq;
            }
            // Register numbers or values above 255 are rejected only when EngineState.Pass is 2;
            // otherwise each is cut to its low byte.
            if (EngineState.Pass == 2) {
                if (parm.FirstValue > 255 || parm.SecondValue > 255) {
                    Logger.Print(new object[] { StringStore.StringTable.GetString604() });
                    return seq;
                }
            }
            // Register 0x15 and value 0x80 with base 37357 (0x91ED) give 0x801591ED, emitted as
            // 0xED, 0x91, 0x15, 0x80.
            seq.Bytes = 37357u | (parm.FirstValue & 255u) << 16 | (parm.SecondValue & 255u) << 24;
            seq.Length = 4;
            return seq;
        }

        /// <summary>
        /// Accepts only a first operand of kind a and returns the fixed two-byte code 9453; the
        /// second operand is not checked.
        /// </summary>
        private MachineCode EncodeMirror() {
            OperandPair parm = this.ParseOperandPair();
            MachineCode seq = new MachineCode();
            seq.Length = 2;
            if (parm.First != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString605() });
                seq.Bytes = 0u;
                return seq;
            }
            seq.Bytes = 9453u;
            seq.Length = 2;
            return seq;
        }

        /// <summary>
        /// Takes an immediate whose low byte follows the two-byte base 10221 (0x27ED), so value
        /// 0x0F gives 0x0F27ED.
        /// </summary>
        private MachineCode EncodeTest() {
            MachineCode seq = new MachineCode();
            OperandPair parm = this.ParseOperandPair();
            seq.Length = 2;
            if (parm.First != OperandKind.Immediate) {
                Logger.Print(new object[] { StringStore.StringTable.GetString606() });
                seq.Bytes = 0u;
                seq.Length = 3;
                return seq;
            }
            seq.Bytes = 10221u | (parm.FirstValue & 255u) << 16;
            seq.Length = 3;
            return seq;
        }

        /// <summary>
        /// The caller places the statement's two-byte code in seq.Bytes before calling. This method
        /// only checks that the operands are kinds i then B, clears A if they are not, and always
        /// sets Length to 2.
        /// </summary>
        private MachineCode EncodeBarrelShift(MachineCode seq) {
            seq.Length = 2;
            OperandPair parm = this.ParseOperandPair();
            if (parm.First != OperandKind.DE || parm.Second != OperandKind.B) {
                Logger.Print(new object[] { StringStore.StringTable.GetString607() });
                seq.Bytes = 0u;
                seq.Length = 2;
            }
            return seq;
        }

        /// <summary>
        /// Dispatches on the statement token. Instructions with operands go to their encoders, and
        /// operand-free ones return a fixed code here. Cases inside if blocks exist only when
        /// EngineState.Sequence (or, for dG, EngineState.Sign) is nonzero; otherwise they break to
        /// the same error as an unlisted token.
        /// </summary>
        private MachineCode EncodeStatement(TokenKind token) {
            MachineCode seq = new MachineCode();
            // The defaults give Length 0, which Emit skips just as it skips a failure.
            seq.Length = 0;
            seq.Bytes = 0u;
            switch (token) {
                case TokenKind.Nop:
                    // The Bu token encodes to a single zero byte.
                    seq.Bytes = 0u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Ld:
                    return this.EncodeLoad();
                case TokenKind.Inc:
                    return this.EncodeInc();
                case TokenKind.Dec:
                    return this.EncodeDec();
                case TokenKind.Ex:
                    return this.EncodeExchange();
                case TokenKind.Djnz:
                    return this.EncodeDjnz();
                case TokenKind.Jr:
                    return this.EncodeJr();
                case TokenKind.Add:
                    return this.EncodeAdd();
                case TokenKind.Adc:
                    return this.EncodeAdc();
                case TokenKind.Sub:
                    return this.EncodeSub();
                case TokenKind.Sbc:
                    return this.EncodeSbc();
                case TokenKind.And:
                    return this.EncodeAnd();
                case TokenKind.Xor:
                    return this.EncodeXor();
                case TokenKind.Or:
                    return this.EncodeOr();
                case TokenKind.Cp:
                    return this.EncodeCp();
                case TokenKind.Ret:
                    return this.EncodeRet();
                case TokenKind.Push:
                    return this.EncodePush();
                case TokenKind.Pop:
                    return this.EncodePop();
                case TokenKind.Jp:
                    return this.EncodeJp();
                case TokenKind.Call:
                    return this.EncodeCall();
                case TokenKind.Rst:
                    return this.EncodeRst();
                case TokenKind.Out:
                    return this.EncodeOut();
                case TokenKind.In:
                    return this.EncodeIn();
                case TokenKind.Rlc:
                    // The shift and rotate tokens all use EncodeCbOperation and differ only in the
                    // table passed.
                    return this.EncodeCbOperation(rlcOpcodes);
                case TokenKind.Rrc:
                    return this.EncodeCbOperation(rrcOpcodes);
                case TokenKind.Rl:
                    return this.EncodeCbOperation(rlOpcodes);
                case TokenKind.Rr:
                    return this.EncodeCbOperation(rrOpcodes);
                case TokenKind.Sla:
                    return this.EncodeCbOperation(slaOpcodes);
                case TokenKind.Sll:
                    return this.EncodeCbOperation(sllOpcodes);
                case TokenKind.Sra:
                    return this.EncodeCbOperation(sraOpcodes);
                case TokenKind.Srl:
                    return this.EncodeCbOperation(srlOpcodes);
                case TokenKind.Bit:
                    // The three bit-number tokens share EncodeBitOperation and differ only in
                    // their eight-row tables.
                    return this.EncodeBitOperation(bitOpcodes);
                case TokenKind.Res:
                    return this.EncodeBitOperation(resOpcodes);
                case TokenKind.Set:
                    return this.EncodeBitOperation(setOpcodes);
                case TokenKind.Im:
                    return this.EncodeInterruptMode();
                case TokenKind.Ind:
                    // Fixed two-byte codes are stored low byte first: 43757 is 0xAAED, emitted as
                    // 0xED, 0xAA.
                    seq.Bytes = 43757u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Indr:
                    seq.Bytes = 47853u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Ini:
                    seq.Bytes = 41709u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Inir:
                    seq.Bytes = 45805u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Daa:
                    seq.Bytes = 39u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Rlca:
                    seq.Bytes = 7u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Ei:
                    seq.Bytes = 251u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Di:
                    seq.Bytes = 243u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Exx:
                    seq.Bytes = 217u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Halt:
                    seq.Bytes = 118u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Rrca:
                    seq.Bytes = 15u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Rla:
                    seq.Bytes = 23u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Rra:
                    seq.Bytes = 31u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Cpl:
                    seq.Bytes = 47u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Scf:
                    seq.Bytes = 55u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Ccf:
                    seq.Bytes = 63u;
                    seq.Length = 1;
                    return seq;
                case TokenKind.Reti:
                    seq.Bytes = 19949u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Retn:
                    seq.Bytes = 17901u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Outi:
                    seq.Bytes = 41965u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Outd:
                    seq.Bytes = 44013u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Cpd:
                    seq.Bytes = 43501u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Cpdr:
                    seq.Bytes = 47597u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Cpi:
                    seq.Bytes = 41453u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Cpir:
                    seq.Bytes = 45549u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Ldd:
                    seq.Bytes = 43245u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Lddr:
                    seq.Bytes = 47341u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Ldi:
                    seq.Bytes = 41197u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Ldir:
                    seq.Bytes = 45293u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Neg:
                    seq.Bytes = 17645u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Otdr:
                    seq.Bytes = 48109u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Otir:
                    seq.Bytes = 46061u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Rld:
                    seq.Bytes = 28653u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Rrd:
                    seq.Bytes = 26605u;
                    seq.Length = 2;
                    return seq;
                case TokenKind.Ldix:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 42221u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Ldirx:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 46317u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Lddx:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 44269u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Lddrx:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 48365u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Ldpirx:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 47085u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Mul:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 12525u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.NextReg:
                    if (EngineState.Sign != 0) {
                        return this.EncodeNextReg();
                    }
                    break;
                case TokenKind.SwapNib:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 9197u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.OutInb:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 37101u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.PixelDn:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 37869u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.PixelAd:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 38125u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.SetAE:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 38381u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Mirror:
                    if (EngineState.Sequence != 0) {
                        return this.EncodeMirror();
                    }
                    break;
                case TokenKind.Test:
                    if (EngineState.Sequence != 0) {
                        return this.EncodeTest();
                    }
                    break;
                case TokenKind.Ldws:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 42477u;
                        seq.Length = 2;
                        return seq;
                    }
                    break;
                case TokenKind.Bsla:
                    if (EngineState.Sequence != 0) {
                        // The code is stored before EncodeBarrelShift runs, so a passing operand
                        // check returns it unchanged.
                        seq.Bytes = 10477u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.Bsra:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 10733u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.Bsrl:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 10989u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.Bsrf:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 11245u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.Brlc:
                    if (EngineState.Sequence != 0) {
                        seq.Bytes = 11501u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
            }
            // Unknown or disabled tokens log a message formatted with Context.TokenText, then Context.SkipToEndOfLine()
            // is called; seq still has Length 0.
            Logger.Print(new object[] { string.Format(StringStore.StringTable.GetString608(), EngineState.Context.TokenText) });
            EngineState.Context.SkipToEndOfLine();
            return seq;
        }

        /// <summary>
        /// Encodes the statement and writes its bytes through Driver.EmitByte, starting with the
        /// low byte of A. For each byte written, EngineState.Address and EngineState.MemoryOffset each go up
        /// by one, so a three-byte result advances both by 3. Returns the token it was given.
        /// </summary>
        public override TokenKind Emit(TokenKind token) {
            MachineCode seq = this.EncodeStatement(token);
            // Both a failure (-1) and an empty result (0) skip emission and leave the counters
            // unchanged.
            if (seq.Length <= 0) {
                return token;
            }
            uint code = seq.Bytes;
            // Example: A = 0x1234C3 with Length 3 emits 0xC3, 0x34, 0x12; bytes of A beyond Length are
            // never written.
            for (int i = 0; i < seq.Length; i++) {
                Driver.EmitByte((int)code & 255);
                code >>= 8;
                EngineState.Address++;
                EngineState.MemoryOffset++;
            }
            return token;
        }

        /// <summary>
        /// Runs the same encoding, including operand parsing and error logging, but writes no
        /// bytes; EngineState.Address and EngineState.MemoryOffset are each increased by seq.Length in a single
        /// step, and left unchanged on a failure (-1), as in Emit.
        /// </summary>
        public override TokenKind Measure(TokenKind token) {
            MachineCode seq = this.EncodeStatement(token);
            if (seq.Length > 0) {
                EngineState.Address += seq.Length;
                EngineState.MemoryOffset += seq.Length;
            }
            return token;
        }

        public override void Prepare() {
        }

        /// <summary>
        /// Only forwards to Prepare, whose body is empty, so a reset changes no state.
        /// </summary>
        public override void Reset() {
            this.Prepare();
        }

        /// <summary>
        /// 13 by 13 table for EncodeLoad, with the first kind as the row and the second as the
        /// column, at index first * 13 + second. Zero means no encoding for that pair. Entries
        /// above 255 are two-byte codes emitted low byte first, e.g. row 0, column 7 holds 24557
        /// (0x5FED).
        /// </summary>
        uint[] loadOpcodes = new uint[] {
            127u, 120u, 121u, 122u, 123u, 124u, 125u, 24557u, 22509u, 32221u, 31965u, 32253u, 31997u,
            71u, 64u, 65u, 66u, 67u, 68u, 69u, 0u, 0u, 17885u, 17629u, 17917u, 17661u,
            79u, 72u, 73u, 74u, 75u, 76u, 77u, 0u, 0u, 19933u, 19677u, 19965u, 19709u,
            87u, 80u, 81u, 82u, 83u, 84u, 85u, 0u, 0u, 21981u, 21725u, 22013u, 21757u,
            95u, 88u, 89u, 90u, 91u, 92u, 93u, 0u, 0u, 24029u, 23773u, 24061u, 23805u,
            103u, 96u, 97u, 98u, 99u, 100u, 101u, 0u, 0u, 0u, 0u, 0u, 0u,
            111u, 104u, 105u, 106u, 107u, 108u, 109u, 0u, 0u, 0u, 0u, 0u, 0u,
            20461u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            18413u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            28637u, 26845u, 27101u, 27357u, 27613u, 0u, 0u, 0u, 0u, 28125u, 27869u, 0u, 0u,
            26589u, 24797u, 25053u, 25309u, 25565u, 0u, 0u, 0u, 0u, 26077u, 25821u, 0u, 0u,
            28669u, 26877u, 27133u, 27389u, 27645u, 0u, 0u, 0u, 0u, 0u, 0u, 28157u, 27901u,
            26621u, 24829u, 25085u, 25341u, 25597u, 0u, 0u, 0u, 0u, 0u, 0u, 26109u, 25853u
        };
        /// <summary>
        /// 29 entries indexed by the first kind; zeros send EncodeInc to its displacement cases or
        /// its error, and values above 255 are two-byte codes.
        /// </summary>
        uint[] incOpcodes = new uint[] { 60u, 4u, 12u, 20u, 28u, 36u, 44u, 0u, 0u, 11485u, 9437u, 11517u, 9469u, 0u, 0u, 3u, 19u, 35u, 9181u, 9213u, 0u, 0u, 52u, 0u, 0u, 51u, 0u, 0u, 0u };
        /// <summary>
        /// Same layout as incOpcodes, read by EncodeDec.
        /// </summary>
        uint[] decOpcodes = new uint[] { 61u, 5u, 13u, 21u, 29u, 37u, 45u, 0u, 0u, 11741u, 9693u, 11773u, 9725u, 0u, 0u, 11u, 27u, 43u, 11229u, 11261u, 0u, 0u, 53u, 0u, 0u, 59u, 0u, 0u, 0u };
        /// <summary>
        /// 29 by 29 table for EncodeAdd at index first * 29 + second. Row 0 holds single-byte codes
        /// in columns 0 to 6 and 22 and two-byte codes in columns 9 to 12, and most of the other
        /// rows are all zero.
        /// </summary>
        uint[] addOpcodes = new uint[] {
            135u, 128u, 129u, 130u, 131u, 132u, 133u, 0u, 0u, 34269u, 34013u, 34301u, 34045u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 134u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 9u, 25u, 41u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 57u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 2525u, 6621u, 0u, 10717u, 0u, 0u, 0u, 0u, 0u, 0u, 14813u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 2557u, 6653u, 0u, 0u, 10749u, 0u, 0u, 0u, 0u, 0u, 14845u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u,
            0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u
        };
        /// <summary>
        /// Same first * 29 + second layout as addOpcodes, read by EncodeAdc.
        /// </summary>
        uint[] adcOpcodes = new uint[] { 143u, 136u, 137u, 138u, 139u, 140u, 141u, 0u, 0u, 36317u, 36061u, 36349u, 36093u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 142u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 19181u, 23277u, 27373u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 31469u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// 29 entries indexed by the first kind, read by EncodeSub. The sbc, and, xor, or and cp
        /// tables below use the same positions: one-byte codes at 0 to 6 and 22, and two-byte codes
        /// at 9 to 12.
        /// </summary>
        uint[] subOpcodes = new uint[] { 151u, 144u, 145u, 146u, 147u, 148u, 149u, 0u, 0u, 38365u, 38109u, 38397u, 38141u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 150u, 0u, 0u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// Same positions as subOpcodes, but EncodeSbc indexes it by the second kind, since it is
        /// read after a first operand of kind a.
        /// </summary>
        uint[] sbcOpcodes = new uint[] { 159u, 152u, 153u, 154u, 155u, 156u, 157u, 0u, 0u, 40413u, 40157u, 40445u, 40189u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 158u, 0u, 0u, 0u, 0u, 0u, 0u };
        uint[] andOpcodes = new uint[] { 167u, 160u, 161u, 162u, 163u, 164u, 165u, 0u, 0u, 42461u, 42205u, 42493u, 42237u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 166u, 0u, 0u, 0u, 0u, 0u, 0u };
        uint[] xorOpcodes = new uint[] { 175u, 168u, 169u, 170u, 171u, 172u, 173u, 0u, 0u, 44509u, 44253u, 44541u, 44285u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 174u, 0u, 0u, 0u, 0u, 0u, 0u };
        uint[] orOpcodes = new uint[] { 183u, 176u, 177u, 178u, 179u, 180u, 181u, 0u, 0u, 46557u, 46301u, 46589u, 46333u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 182u, 0u, 0u, 0u, 0u, 0u, 0u };
        uint[] cpOpcodes = new uint[] { 191u, 184u, 185u, 186u, 187u, 188u, 189u, 0u, 0u, 48605u, 48349u, 48637u, 48381u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 190u, 0u, 0u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// Indexed by the first kind; zero means no encoding, entries 18 and 19 are two-byte codes,
        /// and the others are single bytes.
        /// </summary>
        uint[] pushOpcodes = new uint[] { 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 245u, 197u, 213u, 229u, 58845u, 58877u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// Same layout as pushOpcodes, read by EncodePop.
        /// </summary>
        uint[] popOpcodes = new uint[] { 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 241u, 193u, 209u, 225u, 57821u, 57853u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// Read by EncodeCbOperation. Positions 0 to 6 and 22 hold two-byte codes, and 23 and 24
        /// hold four-byte displacement templates with byte 2 zero; the seven tables after it use
        /// the same positions.
        /// </summary>
        uint[] rlcOpcodes = new uint[] { 1995u, 203u, 459u, 715u, 971u, 1227u, 1483u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 1739u, 100715485u, 100715517u, 0u, 0u, 0u, 0u };
        uint[] rrcOpcodes = new uint[] { 4043u, 2251u, 2507u, 2763u, 3019u, 3275u, 3531u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 3787u, 234933213u, 234933245u, 0u, 0u, 0u, 0u };
        uint[] rlOpcodes = new uint[] { 6091u, 4299u, 4555u, 4811u, 5067u, 5323u, 5579u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 5835u, 369150941u, 369150973u, 0u, 0u, 0u, 0u };
        uint[] rrOpcodes = new uint[] { 8139u, 6347u, 6603u, 6859u, 7115u, 7371u, 7627u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 7883u, 503368669u, 503368701u, 0u, 0u, 0u, 0u };
        uint[] slaOpcodes = new uint[] { 10187u, 8395u, 8651u, 8907u, 9163u, 9419u, 9675u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 9931u, 637586397u, 637586429u, 0u, 0u, 0u, 0u };
        uint[] sllOpcodes = new uint[] { 14283u, 12491u, 12747u, 13003u, 13259u, 13515u, 13771u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 14027u, 906021853u, 906021885u, 0u, 0u, 0u, 0u };
        uint[] sraOpcodes = new uint[] { 12235u, 10443u, 10699u, 10955u, 11211u, 11467u, 11723u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 11979u, 771804125u, 771804157u, 0u, 0u, 0u, 0u };
        uint[] srlOpcodes = new uint[] { 16331u, 14539u, 14795u, 15051u, 15307u, 15563u, 15819u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 16075u, 1040239581u, 1040239613u, 0u, 0u, 0u, 0u };
        /// <summary>
        /// Eight 29-entry rows, one per bit number 0 to 7, read by EncodeBitOperation at bit * 29 +
        /// second kind. Each row's two-byte codes are 0x800 above the previous row's (16587 to
        /// 18635 in column 1), and its four-byte templates are 0x8000000 above.
        /// </summary>
        uint[] bitOpcodes = new uint[] {
            18379u, 16587u, 16843u, 17099u, 17355u, 17611u, 17867u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 18123u, 1174457309u, 1174457341u, 0u, 0u, 0u, 0u,
            20427u, 18635u, 18891u, 19147u, 19403u, 19659u, 19915u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 20171u, 1308675037u, 1308675069u, 0u, 0u, 0u, 0u,
            22475u, 20683u, 20939u, 21195u, 21451u, 21707u, 21963u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 22219u, 1442892765u, 1442892797u, 0u, 0u, 0u, 0u,
            24523u, 22731u, 22987u, 23243u, 23499u, 23755u, 24011u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 24267u, 1577110493u, 1577110525u, 0u, 0u, 0u, 0u,
            26571u, 24779u, 25035u, 25291u, 25547u, 25803u, 26059u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 26315u, 1711328221u, 1711328253u, 0u, 0u, 0u, 0u,
            28619u, 26827u, 27083u, 27339u, 27595u, 27851u, 28107u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 28363u, 1845545949u, 1845545981u, 0u, 0u, 0u, 0u,
            30667u, 28875u, 29131u, 29387u, 29643u, 29899u, 30155u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 30411u, 1979763677u, 1979763709u, 0u, 0u, 0u, 0u,
            32715u, 30923u, 31179u, 31435u, 31691u, 31947u, 32203u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 32459u, 2113981405u, 2113981437u, 0u, 0u, 0u, 0u
        };
        /// <summary>
        /// Same eight-row layout as bitOpcodes, with each two-byte code 0x4000 above the bitOpcodes
        /// entry in the same position, e.g. 32971 against 16587.
        /// </summary>
        uint[] resOpcodes = new uint[] {
            34763u, 32971u, 33227u, 33483u, 33739u, 33995u, 34251u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 34507u, 2248199133u, 2248199165u, 0u, 0u, 0u, 0u,
            36811u, 35019u, 35275u, 35531u, 35787u, 36043u, 36299u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 36555u, 2382416861u, 2382416893u, 0u, 0u, 0u, 0u,
            38859u, 37067u, 37323u, 37579u, 37835u, 38091u, 38347u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 38603u, 2516634589u, 2516634621u, 0u, 0u, 0u, 0u,
            40907u, 39115u, 39371u, 39627u, 39883u, 40139u, 40395u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 40651u, 2650852317u, 2650852349u, 0u, 0u, 0u, 0u,
            42955u, 41163u, 41419u, 41675u, 41931u, 42187u, 42443u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 42699u, 2785070045u, 2785070077u, 0u, 0u, 0u, 0u,
            45003u, 43211u, 43467u, 43723u, 43979u, 44235u, 44491u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 44747u, 2919287773u, 2919287805u, 0u, 0u, 0u, 0u,
            47051u, 45259u, 45515u, 45771u, 46027u, 46283u, 46539u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 46795u, 3053505501u, 3053505533u, 0u, 0u, 0u, 0u,
            49099u, 47307u, 47563u, 47819u, 48075u, 48331u, 48587u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 48843u, 3187723229u, 3187723261u, 0u, 0u, 0u, 0u
        };
        /// <summary>
        /// Same layout again, with each two-byte code 0x8000 above the matching bitOpcodes entry,
        /// e.g. 49355 against 16587.
        /// </summary>
        uint[] setOpcodes = new uint[] {
            51147u, 49355u, 49611u, 49867u, 50123u, 50379u, 50635u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 50891u, 3321940957u, 3321940989u, 0u, 0u, 0u, 0u,
            53195u, 51403u, 51659u, 51915u, 52171u, 52427u, 52683u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 52939u, 3456158685u, 3456158717u, 0u, 0u, 0u, 0u,
            55243u, 53451u, 53707u, 53963u, 54219u, 54475u, 54731u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 54987u, 3590376413u, 3590376445u, 0u, 0u, 0u, 0u,
            57291u, 55499u, 55755u, 56011u, 56267u, 56523u, 56779u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 57035u, 3724594141u, 3724594173u, 0u, 0u, 0u, 0u,
            59339u, 57547u, 57803u, 58059u, 58315u, 58571u, 58827u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 59083u, 3858811869u, 3858811901u, 0u, 0u, 0u, 0u,
            61387u, 59595u, 59851u, 60107u, 60363u, 60619u, 60875u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 61131u, 3993029597u, 3993029629u, 0u, 0u, 0u, 0u,
            63435u, 61643u, 61899u, 62155u, 62411u, 62667u, 62923u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 63179u, 4127247325u, 4127247357u, 0u, 0u, 0u, 0u,
            65483u, 63691u, 63947u, 64203u, 64459u, 64715u, 64971u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 65227u, 4261465053u, 4261465085u, 0u, 0u, 0u, 0u
        };
    }
}
