/*
 * Encodes one assembly statement at a time into up to four Z80 machine-code bytes packed into a
 * uint, lowest byte first. Emit and Measure both call EncodeStatement, which dispatches
 * on the statement token to a per-instruction encoder; most encoders get their operands from
 * ParseOperandPair and ParseOperand, which classify the tokens coming from EngineState.Context
 * into an OperandKind plus a 16-bit value. Each encoder then either finds the code in a fixed
 * table indexed by operand kinds or ORs immediates, displacements and addresses into a base value.
 * It returns a MachineCode whose Bytes holds the bytes and whose Length holds the byte count, or -1
 * after logging an error. Emit writes those bytes and advances EngineState.Address and MemoryOffset
 * once per byte, and the relative-branch encoders take offsets from Address + 2, so Address must not
 * be advanced for a statement before it is encoded.
 */
namespace App {
    /// <summary>
    /// The only instance fields are the opcode tables at the end, and the methods here only read
    /// them, so every result depends on the token stream, EngineState and those tables.
    /// </summary>
    public class InstructionEncoder : InstructionEmitter {

        /// <summary>
        /// Classifies one operand into an OperandPair, setting First to an OperandKind and
        /// FirstValue to its value, address or displacement, and leaving Second and SecondValue at
        /// their starting values. Any token sequence it does not recognise ends at the shared exit,
        /// which sets First to OperandKind.Error and logs one message.
        /// </summary>
        private OperandPair ParseOperand() {
            OperandPair operands = new OperandPair();
            // This file uses OperandKind.None to mark an absent operand: ParseOperandPair leaves
            // Second at this value when no second operand follows, and the single-operand encoders
            // reject any other value in Second.
            operands.First = OperandKind.None;
            operands.FirstValue = 0;
            operands.Second = OperandKind.None;
            operands.SecondValue = 0;
            // LineNumber is saved here and compared after the Context.NextToken() call; every
            // accepted path requires it to be unchanged, and a changed LineNumber goes straight to
            // the OperandKind.Error error at the end.
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber == start) {
                // For these twelve token kinds, Context.UngetToken() is called and the long from
                // Context.Evaluate(false) becomes an immediate; the cast to ushort keeps it modulo
                // 65536, so 70000 becomes 4464 and -1 becomes 65535.
                if (token == TokenKind.Number || token == TokenKind.Identifier || token == TokenKind.Plus || token == TokenKind.Minus || token == TokenKind.aj || token == TokenKind.Tilde || token == TokenKind.Exclamation || token == TokenKind.LessThan || token == TokenKind.GreaterThan || token == TokenKind.az || token == TokenKind.am || token == TokenKind.aN) {
                    EngineState.Context.UngetToken();
                    long value = EngineState.Context.Evaluate(false);
                    operands.First = OperandKind.Immediate;
                    operands.FirstValue = (ushort)value;
                    return operands;
                } else if (token == TokenKind.StringLiteral) {
                    operands.First = OperandKind.Immediate;
                    operands.FirstValue = 0;
                    int length = EngineState.Context.TokenText.Length;
                    if (length == 1) {
                        operands.FirstValue = EngineState.Context.TokenText[0];
                    } else if (length == 2) {
                        operands.FirstValue = (ushort)(EngineState.Context.TokenText[0] << 8);
                        operands.FirstValue |= EngineState.Context.TokenText[1];
                    } else {
                        // Any other length, including zero, logs an error but still returns kind
                        // Immediate with value 0, so callers see an ordinary immediate of 0 rather
                        // than OperandKind.Error.
                        Logger.Print(StringStore.StringTable.GetString568());
                    }
                    return operands;
                } else if (token == TokenKind.LeftParen) {
                    TokenKind inner = EngineState.Context.NextToken();
                    if (inner == TokenKind.RegisterBC) {
                        if (EngineState.Context.Accept(')')) {
                            operands.First = OperandKind.IndirectBC;
                            return operands;
                        }
                    } else if (inner == TokenKind.RegisterDE) {
                        if (EngineState.Context.Accept(')')) {
                            operands.First = OperandKind.IndirectDE;
                            return operands;
                        }
                    } else if (inner == TokenKind.RegisterHL) {
                        if (EngineState.Context.Accept(')')) {
                            operands.First = OperandKind.IndirectHL;
                            return operands;
                        }
                    } else if (inner == TokenKind.RegisterSP) {
                        if (EngineState.Context.Accept(')')) {
                            operands.First = OperandKind.IndirectSP;
                            return operands;
                        }
                    } else if (inner == TokenKind.RegisterIX || inner == TokenKind.RegisterIY) {
                        long offset = 0L;
                        TokenKind next = EngineState.Context.NextToken();
                        if (next == TokenKind.Plus || next == TokenKind.Minus) {
                            offset = EngineState.Context.Evaluate(false);
                            // Example: a Minus token followed by 3 gives an offset of -3, which the
                            // masking below stores as 253.
                            if (next == TokenKind.Minus) {
                                offset = -offset;
                            }
                            next = EngineState.Context.NextToken();
                        }
                        // Only the low eight bits of the displacement are kept and no range check
                        // is made here, so 300 would be stored as 44.
                        if (next == TokenKind.RightParen && EngineState.Context.LineNumber == start) {
                            operands.FirstValue = (ushort)(offset & 255L);
                            // RegisterIX yields OperandKind.IndexedIX and RegisterIY yields
                            // IndexedIY; the encoders place FirstValue as byte 2 of the instruction
                            // for these kinds.
                            if (inner == TokenKind.RegisterIX) {
                                operands.First = OperandKind.IndexedIX;
                            }
                            if (inner == TokenKind.RegisterIY) {
                                operands.First = OperandKind.IndexedIY;
                            }
                            return operands;
                        }
                    } else if ((inner == TokenKind.Number || inner == TokenKind.Identifier) && EngineState.Context.LineNumber == start) {
                        EngineState.Context.UngetToken();
                        long address = EngineState.Context.Evaluate(false);
                        inner = EngineState.Context.NextToken();
                        if (inner == TokenKind.RightParen && EngineState.Context.LineNumber == start) {
                            operands.FirstValue = (ushort)(address & 65535L);
                            operands.First = OperandKind.Address;
                            return operands;
                        }
                    }
                } else {
                    // Unbracketed register tokens map one-to-one onto OperandKind values with no
                    // value attached. Any token not listed, and any bracketed form whose closing
                    // check failed, falls through to the OperandKind.Error error.
                    switch (token) {
                        case TokenKind.RegisterAF:
                            operands.First = OperandKind.AF;
                            return operands;
                        case TokenKind.RegisterBC:
                            operands.First = OperandKind.BC;
                            return operands;
                        case TokenKind.RegisterDE:
                            operands.First = OperandKind.DE;
                            return operands;
                        case TokenKind.RegisterHL:
                            operands.First = OperandKind.HL;
                            return operands;
                        case TokenKind.RegisterIX:
                            operands.First = OperandKind.IX;
                            return operands;
                        case TokenKind.RegisterIY:
                            operands.First = OperandKind.IY;
                            return operands;
                        case TokenKind.RegisterSP:
                            operands.First = OperandKind.SP;
                            return operands;
                        case TokenKind.IndirectBC:
                            operands.First = OperandKind.IndirectBC;
                            return operands;
                        case TokenKind.IndirectDE:
                            operands.First = OperandKind.IndirectDE;
                            return operands;
                        case TokenKind.IndirectHL:
                            operands.First = OperandKind.IndirectHL;
                            return operands;
                        case TokenKind.IndirectSP:
                            operands.First = OperandKind.IndirectSP;
                            return operands;
                        case TokenKind.RegisterA:
                            operands.First = OperandKind.A;
                            return operands;
                        case TokenKind.dt:
                            operands.First = OperandKind.Unused;
                            return operands;
                        case TokenKind.RegisterB:
                            operands.First = OperandKind.B;
                            return operands;
                        case TokenKind.RegisterC:
                            operands.First = OperandKind.C;
                            return operands;
                        case TokenKind.RegisterD:
                            operands.First = OperandKind.D;
                            return operands;
                        case TokenKind.RegisterE:
                            operands.First = OperandKind.E;
                            return operands;
                        case TokenKind.RegisterH:
                            operands.First = OperandKind.H;
                            return operands;
                        case TokenKind.RegisterL:
                            operands.First = OperandKind.L;
                            return operands;
                        case TokenKind.RegisterI:
                            operands.First = OperandKind.I;
                            return operands;
                        case TokenKind.RegisterIXL:
                            operands.First = OperandKind.IXL;
                            return operands;
                        case TokenKind.RegisterIXH:
                            operands.First = OperandKind.IXH;
                            return operands;
                        case TokenKind.RegisterIYL:
                            operands.First = OperandKind.IYL;
                            return operands;
                        case TokenKind.RegisterIYH:
                            operands.First = OperandKind.IYH;
                            return operands;
                        case TokenKind.RegisterR:
                            operands.First = OperandKind.R;
                            return operands;
                    }
                }
            }
            // Single failure exit. Kind Error is what ParseOperandPair tests to stop before trying
            // a second operand.
            operands.First = OperandKind.Error;
            Logger.Print(StringStore.StringTable.GetString529());
            return operands;
        }

        /// <summary>
        /// Reads one or two operands and merges them into one OperandPair: First and FirstValue
        /// describe the first operand, Second and SecondValue the second. With one operand, Second
        /// stays OperandKind.None, which single-operand encoders test to reject extra operands and
        /// which the two-kind tables use as a column index.
        /// </summary>
        private OperandPair ParseOperandPair() {
            OperandPair first;
            OperandPair second = new OperandPair();
            OperandPair pair = new OperandPair();
            // A one-operand or failed parse returns first, whose Second and SecondValue keep the
            // None and 0 that ParseOperand preset; pair's presets are all overwritten below.
            pair.First = OperandKind.None; pair.FirstValue = 0; pair.Second = OperandKind.None; pair.SecondValue = 0;
            int start = EngineState.Context.LineNumber;
            first = this.ParseOperand();
            // A failed first operand is returned at once with kind Error, already logged, so no
            // second operand is attempted.
            if (first.First == OperandKind.Error) {
                return first;
            }
            TokenKind token = EngineState.Context.NextToken();
            // A second operand is read only if LineNumber still equals its value from before the
            // first operand, and either this token is Comma or Context.LastKind is RegisterSP.
            // Otherwise Context.UngetToken() is called and the first operand is returned alone.
            if (EngineState.Context.LineNumber != start || token != TokenKind.Comma && EngineState.Context.LastKind != TokenKind.RegisterSP) {
                EngineState.Context.UngetToken();
                return first;
            }
            // When Context.LastKind is RegisterSP, the second operand is set to kind SP with value
            // 0 without calling ParseOperand again.
            if (EngineState.Context.LastKind == TokenKind.RegisterSP) {
                second.First = OperandKind.SP;
                second.FirstValue = 0;
            } else {
                second = this.ParseOperand();
            }
            // The second operand's kind and value move into Second and SecondValue; the second
            // parse's own Second and SecondValue are discarded.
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
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            // Example: kinds 2 and 5 read loadOpcodes[2 * 13 + 5], index 31, which holds 76 as a
            // one-byte code. A zero entry does not fall into the switch; it goes straight to the
            // error at the end.
            if ((int)operands.First >= 0 && (int)operands.First <= 12 && (int)operands.Second >= 0 && (int)operands.Second <= 12) {
                result.Bytes = loadOpcodes[(int)operands.First * 13 + (int)operands.Second];
                if (result.Bytes != 0u) {
                    result.Length = 1;
                    // A nonzero second byte makes the code two bytes long; for example, 24557 is
                    // 0x5FED and is emitted as 0xED, then 0x5F.
                    if ((result.Bytes & 65280u) != 0u) {
                        result.Length++;
                    }
                    return result;
                }
            } else {
                // Reached when either kind lies outside 0..12. Each inner case fixes the byte
                // count that Emit will write, and an unmatched inner case breaks out to the
                // error.
                switch (operands.First) {
                    case OperandKind.A:
                        switch (operands.Second) {
                            case OperandKind.IndirectBC:
                                result.Bytes = 10u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndirectDE:
                                result.Bytes = 26u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndirectHL:
                                result.Bytes = 126u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                // Displacement form: the two base bytes come first and the low byte
                                // of SecondValue goes into byte 2, so 32477 (0x7EDD) with
                                // displacement 5 becomes 0x057EDD, emitted as 0xDD, 0x7E, 0x05.
                                result.Bytes = 32477u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 32509u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                // Immediate form: only the low byte of SecondValue follows the
                                // one-byte base, so 0x1234 gives 0x343E; no range check is made.
                                result.Bytes = 62u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                            case OperandKind.Address:
                                // Address form: SecondValue's low byte moves to byte 1 and its high
                                // byte to byte 2, so address 0x4000 gives 0x40003A, emitted as
                                // 0x3A, 0x00, 0x40.
                                result.Bytes = 58u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                        }
                        break;
                    // The register cases B through L all follow one pattern: the bracketed
                    // IndirectHL kind as one byte, the two displacement kinds with SecondValue in
                    // byte 2, and an immediate with SecondValue's low byte in byte 1. Only the base
                    // values differ.
                    case OperandKind.B:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 70u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 18141u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 18173u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 6u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.C:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 78u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 20189u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 20221u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 14u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.D:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 86u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 22237u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 22269u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 22u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.E:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 94u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 24285u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 24317u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 30u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.H:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 102u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 26333u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 26365u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 38u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.L:
                        switch (operands.Second) {
                            case OperandKind.IndirectHL:
                                result.Bytes = 110u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IndexedIX:
                                result.Bytes = 28381u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.IndexedIY:
                                result.Bytes = 28413u | (operands.SecondValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 46u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.IXL:
                        // These four first kinds accept only an immediate, whose low byte is
                        // placed after the two-byte base, making three bytes.
                        if (operands.Second == OperandKind.Immediate) {
                            result.Bytes = 11997u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        }
                        break;
                    case OperandKind.IXH:
                        if (operands.Second == OperandKind.Immediate) {
                            result.Bytes = 9949u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        }
                        break;
                    case OperandKind.IYL:
                        if (operands.Second == OperandKind.Immediate) {
                            result.Bytes = 12029u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        }
                        break;
                    case OperandKind.IYH:
                        if (operands.Second == OperandKind.Immediate) {
                            result.Bytes = 9981u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        }
                        break;
                    case OperandKind.BC:
                        switch (operands.Second) {
                            case OperandKind.Immediate:
                                // A 16-bit immediate after a one-byte base: 0xABCD gives 0xABCD01,
                                // emitted as 0x01, 0xCD, 0xAB.
                                result.Bytes = 1u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.Address:
                                // With a two-byte base the address is shifted by 16 rather than 8,
                                // giving four bytes: 19437 (0x4BED) with address 0x1234 becomes
                                // 0x12344BED.
                                result.Bytes = 19437u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    case OperandKind.DE:
                        switch (operands.Second) {
                            case OperandKind.Immediate:
                                result.Bytes = 17u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.Address:
                                result.Bytes = 23533u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    case OperandKind.HL:
                        switch (operands.Second) {
                            case OperandKind.SP:
                                // This pair encodes only when EngineState.Sequence is 0, unlike
                                // the other Sequence checks in this file, which require a nonzero
                                // value; otherwise the case breaks out to the error.
                                if (EngineState.Sequence == 0) {
                                    result.Bytes = 9709u;
                                    result.Length = 2;
                                    return result;
                                }
                                break;
                            case OperandKind.Immediate:
                                result.Bytes = 33u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.Address:
                                result.Bytes = 42u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                        }
                        break;
                    // Kinds IX and IY take their immediate or address after a two-byte base, so
                    // both of their forms are four bytes long.
                    case OperandKind.IX:
                        switch (operands.Second) {
                            case OperandKind.Immediate:
                                result.Bytes = 8669u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.Address:
                                result.Bytes = 10973u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    case OperandKind.IY:
                        switch (operands.Second) {
                            case OperandKind.Immediate:
                                result.Bytes = 8701u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.Address:
                                result.Bytes = 11005u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    // Kinds IndirectBC and IndirectDE as the first operand accept only kind A as
                    // the second, as a single byte.
                    case OperandKind.IndirectBC:
                        if (operands.Second == OperandKind.A) {
                            result.Bytes = 2u;
                            result.Length = 1;
                            return result;
                        }
                        break;
                    case OperandKind.IndirectDE:
                        if (operands.Second == OperandKind.A) {
                            result.Bytes = 18u;
                            result.Length = 1;
                            return result;
                        }
                        break;
                    // First kind IndirectHL accepts the seven register kinds A, B, C, D, E, H and L
                    // as single-byte codes, or an immediate byte taken from SecondValue.
                    case OperandKind.IndirectHL:
                        switch (operands.Second) {
                            case OperandKind.A:
                                result.Bytes = 119u;
                                result.Length = 1;
                                return result;
                            case OperandKind.B:
                                result.Bytes = 112u;
                                result.Length = 1;
                                return result;
                            case OperandKind.C:
                                result.Bytes = 113u;
                                result.Length = 1;
                                return result;
                            case OperandKind.D:
                                result.Bytes = 114u;
                                result.Length = 1;
                                return result;
                            case OperandKind.E:
                                result.Bytes = 115u;
                                result.Length = 1;
                                return result;
                            case OperandKind.H:
                                result.Bytes = 116u;
                                result.Length = 1;
                                return result;
                            case OperandKind.L:
                                result.Bytes = 117u;
                                result.Length = 1;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 54u | (operands.SecondValue & 255u) << 8;
                                result.Length = 2;
                                return result;
                        }
                        break;
                    case OperandKind.IndexedIX:
                        switch (operands.Second) {
                            case OperandKind.A:
                                // For first kinds IndexedIX and IndexedIY the displacement belongs
                                // to the first operand, so FirstValue is used here instead of
                                // SecondValue.
                                result.Bytes = 30685u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.B:
                                result.Bytes = 28893u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.C:
                                result.Bytes = 29149u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.D:
                                result.Bytes = 29405u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.E:
                                result.Bytes = 29661u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.H:
                                result.Bytes = 29917u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.L:
                                result.Bytes = 30173u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                // Both operands carry values here: displacement FirstValue goes
                                // into byte 2 and immediate SecondValue into byte 3, so
                                // displacement 2 and value 0x80 with base 14045 (0x36DD) give
                                // 0x800236DD.
                                result.Bytes = 14045u | (operands.FirstValue & 255u) << 16 | (operands.SecondValue & 255u) << 24;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    case OperandKind.IndexedIY:
                        switch (operands.Second) {
                            case OperandKind.A:
                                result.Bytes = 30717u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.B:
                                result.Bytes = 28925u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.C:
                                result.Bytes = 29181u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.D:
                                result.Bytes = 29437u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.E:
                                result.Bytes = 29693u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.H:
                                result.Bytes = 29949u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.L:
                                result.Bytes = 30205u | (operands.FirstValue & 255u) << 16;
                                result.Length = 3;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 14077u | (operands.FirstValue & 255u) << 16 | (operands.SecondValue & 255u) << 24;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    // First kind SP accepts three register kinds with fixed codes, a 16-bit
                    // immediate in three bytes, or a bracketed address in four.
                    case OperandKind.SP:
                        switch (operands.Second) {
                            case OperandKind.HL:
                                result.Bytes = 249u;
                                result.Length = 1;
                                return result;
                            case OperandKind.IX:
                                result.Bytes = 63965u;
                                result.Length = 2;
                                return result;
                            case OperandKind.IY:
                                result.Bytes = 63997u;
                                result.Length = 2;
                                return result;
                            case OperandKind.Immediate:
                                result.Bytes = 49u | (operands.SecondValue & 255u) << 8 | (operands.SecondValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.Address:
                                result.Bytes = 31725u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                    // With an address as the first operand, the address is the first operand's
                    // value FirstValue. It is packed low byte first after a one- or two-byte base,
                    // the same way as the address loads above.
                    case OperandKind.Address:
                        switch (operands.Second) {
                            case OperandKind.A:
                                result.Bytes = 50u | (operands.FirstValue & 255u) << 8 | (operands.FirstValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.BC:
                                result.Bytes = 17389u | (operands.FirstValue & 255u) << 16 | (operands.FirstValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.DE:
                                result.Bytes = 21485u | (operands.FirstValue & 255u) << 16 | (operands.FirstValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.HL:
                                result.Bytes = 34u | (operands.FirstValue & 255u) << 8 | (operands.FirstValue & 65280u) << 8;
                                result.Length = 3;
                                return result;
                            case OperandKind.SP:
                                result.Bytes = 29677u | (operands.FirstValue & 255u) << 16 | (operands.FirstValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.IX:
                                result.Bytes = 8925u | (operands.FirstValue & 255u) << 16 | (operands.FirstValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                            case OperandKind.IY:
                                result.Bytes = 8957u | (operands.FirstValue & 255u) << 16 | (operands.FirstValue & 65280u) << 16;
                                result.Length = 4;
                                return result;
                        }
                        break;
                }
            }
            // Reached by a zero table entry, an unmatched switch case or an unlisted first kind;
            // Bytes is reset to 0 so no partial code is returned.
            Logger.Print(StringStore.StringTable.GetString569());
            result.Bytes = 0u;
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Accepts exactly five ordered operand-kind pairs, each with a fixed one- or two-byte code
        /// and no operand values. Swapping the two operands of any pair does not match and logs an
        /// error.
        /// </summary>
        private MachineCode EncodeExchange() {
            MachineCode result = new MachineCode();
            result.Bytes = 0u;
            result.Length = 0;
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            if (operands.First == OperandKind.AF && operands.Second == OperandKind.AF) {
                result.Bytes = 8u;
                result.Length = 1;
            } else if (operands.First == OperandKind.DE && operands.Second == OperandKind.HL) {
                result.Bytes = 235u;
                result.Length = 1;
            } else if (operands.First == OperandKind.IndirectSP && operands.Second == OperandKind.HL) {
                result.Bytes = 227u;
                result.Length = 1;
            } else if (operands.First == OperandKind.IndirectSP && operands.Second == OperandKind.IX) {
                result.Bytes = 58333u;
                result.Length = 2;
            } else if (operands.First == OperandKind.IndirectSP && operands.Second == OperandKind.IY) {
                result.Bytes = 58365u;
                result.Length = 2;
            } else {
                Logger.Print(StringStore.StringTable.GetString570());
                result.Length = -1;
            }
            return result;
        }

        /// <summary>
        /// Encodes a relative branch to a single immediate target. The offset is the target minus
        /// EngineState.Address + 2, the address just past this two-byte instruction, and the target
        /// has already been cut to 16 bits by ParseOperand.
        /// </summary>
        private MachineCode EncodeDjnz() {
            MachineCode result = new MachineCode();
            result.Bytes = 0u;
            int start = EngineState.Context.LineNumber;
            result.Length = 0;
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            if (operands.First == OperandKind.Immediate) {
                // Example: with Address 0x8000 (32768), target 0x8010 (32784) gives 32784 - 32770 =
                // 14, and target 0x7FF0 gives -18.
                int offset = operands.FirstValue - (EngineState.Address + 2);
                // The -128..127 range is enforced only when EngineState.Pass is 2; with any other
                // Pass an out-of-range offset is truncated to eight bits below.
                if (offset < -128 || offset > 127) {
                    if (EngineState.Pass == 2) {
                        // LineNumber is set back to its value from before the operand for the
                        // duration of Logger.Print and then restored, so processing continues from
                        // where parsing stopped.
                        int end = EngineState.Context.LineNumber;
                        EngineState.Context.LineNumber = start;
                        Logger.Print(StringStore.StringTable.GetString571());
                        EngineState.Context.LineNumber = end;
                        return result;
                    }
                }
                // The offset keeps its low eight bits in byte 1: -18 & 255 is 238, so the result
                // is 0xEE10, emitted as 0x10, 0xEE.
                result.Bytes = (uint)(16 | (offset & 255) << 8);
                result.Length = 2;
            } else {
                // A non-immediate operand, including one that ParseOperand already reported, logs
                // this further message using the same LineNumber save and restore.
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(StringStore.StringTable.GetString572());
                EngineState.Context.LineNumber = end;
            }
            return result;
        }

        /// <summary>
        /// Encodes a relative jump with an optional condition. A condition token picks the base
        /// code and must be followed by a comma. The target must then start with a Number or
        /// Identifier token and is turned into an offset from EngineState.Address + 2, as in
        /// EncodeDjnz.
        /// </summary>
        private MachineCode EncodeJr() {
            bool conditional = false;
            MachineCode result = new MachineCode();
            result.Bytes = 0u;
            result.Length = -1;
            int start = EngineState.Context.LineNumber;
            // Four tokens act as conditions, with bases 56, 48, 40 and 32. For any other token,
            // Context.UngetToken() is called and the unconditional base 24 is used.
            TokenKind token = EngineState.Context.NextToken();
            switch (token) {
                case TokenKind.RegisterC:
                    result.Bytes = 56u;
                    conditional = true;
                    break;
                case TokenKind.ConditionNC:
                    result.Bytes = 48u;
                    conditional = true;
                    break;
                case TokenKind.ConditionZ:
                    result.Bytes = 40u;
                    conditional = true;
                    break;
                case TokenKind.ConditionNZ:
                    result.Bytes = 32u;
                    conditional = true;
                    break;
                default:
                    EngineState.Context.UngetToken();
                    result.Bytes = 24u;
                    break;
            }
            // A condition with no comma after it is an error; Length is still -1 here, so nothing
            // is emitted.
            if (conditional && !EngineState.Context.Accept(',')) {
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(StringStore.StringTable.GetString573());
                EngineState.Context.LineNumber = end;
                return result;
            }
            token = EngineState.Context.NextToken();
            // The target is taken from Context.Evaluate(false) directly rather than through
            // ParseOperand, so it is not cut to 16 bits before the subtraction; the long difference
            // is then cast to int.
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                int offset = (int)(EngineState.Context.Evaluate(false) - (EngineState.Address + 2));
                // As in EncodeDjnz, the range check applies only when EngineState.Pass is 2.
                // Example: Address 100 and target 90 give 90 - 102 = -12, stored as 244 in byte 1.
                if (EngineState.Pass == 2) {
                    if (offset > 127 || offset < -128) {
                        int end = EngineState.Context.LineNumber;
                        EngineState.Context.LineNumber = start;
                        Logger.Print(StringStore.StringTable.GetString574());
                        EngineState.Context.LineNumber = end;
                        return result;
                    }
                }
                // The offset is ORed into byte 1 on top of the base already chosen, so conditional
                // and plain jumps share this path.
                result.Bytes |= (uint)((offset & 255) << 8);
                result.Length = 2;
            } else {
                int end = EngineState.Context.LineNumber;
                EngineState.Context.LineNumber = start;
                Logger.Print(StringStore.StringTable.GetString575());
                EngineState.Context.LineNumber = end;
            }
            return result;
        }

        /// <summary>
        /// Single-operand increment. A second operand is rejected, then incOpcodes is indexed by
        /// the first kind. Zero entries are either the displacement kinds IndexedIX and IndexedIY,
        /// built from FirstValue, or errors.
        /// </summary>
        private MachineCode EncodeInc() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Bytes = 0u;
            result.Length = -1;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString576());
                result.Bytes = 0u;
                result.Length = -1;
                return result;
            }
            // Example: first kind 1 reads incOpcodes[1] = 4, one byte; kind 9 reads 11485
            // (0x2CDD), whose nonzero high byte makes it two bytes.
            if (operands.First == OperandKind.Error) return result;
            uint code = incOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        // 13533 is 0x34DD, and the displacement from FirstValue fills byte 2, so
                        // displacement 0xFE gives 0xFE34DD.
                        result.Bytes = 13533u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        break;
                    case OperandKind.IndexedIY:
                        result.Bytes = 13565u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        break;
                    default:
                        Logger.Print(StringStore.StringTable.GetString577());
                        result.Length = -1;
                        break;
                }
                return result;
            }
            // The cast to ushort keeps the two low bytes; no entry in incOpcodes is longer than
            // two bytes.
            result.Bytes = (ushort)code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Follows the same steps as EncodeInc, using decOpcodes and the displacement bases 13789
        /// and 13821, with the same rules for a second operand, zero entries and one- versus
        /// two-byte codes.
        /// </summary>
        private MachineCode EncodeDec() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString578());
                result.Length = -1;
                return result;
            }
            if (operands.First == OperandKind.Error) return result;
            uint code = decOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 13789u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        break;
                    case OperandKind.IndexedIY:
                        result.Bytes = 13821u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        break;
                    default:
                        Logger.Print(StringStore.StringTable.GetString579());
                        result.Length = -1;
                        break;
                }
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Tries the operand shapes in order: a lone immediate, then the extended pairs allowed
        /// when EngineState.Sequence is nonzero, then a 29 by 29 table indexed by both kinds, and
        /// finally a displacement or immediate second operand after a first operand of kind A.
        /// </summary>
        private MachineCode EncodeAdd() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            // A lone immediate uses the first operand's value FirstValue as the byte after 198
            // (0xC6), so 5 gives 0x05C6.
            if (operands.First == OperandKind.Immediate && operands.Second == OperandKind.None) {
                result.Bytes = 198u | (operands.FirstValue & 255u) << 8;
                result.Length = 2;
                return result;
            }
            // These six pairs exist only when EngineState.Sequence is nonzero; with Sequence 0
            // they continue to the table lookup.
            if (EngineState.Sequence != 0) {
                if (operands.First == OperandKind.HL && operands.Second == OperandKind.A) {
                    result.Bytes = 12781u;
                    result.Length = 2;
                    return result;
                }
                if (operands.First == OperandKind.DE && operands.Second == OperandKind.A) {
                    result.Bytes = 13037u;
                    result.Length = 2;
                    return result;
                }
                if (operands.First == OperandKind.BC && operands.Second == OperandKind.A) {
                    result.Bytes = 13293u;
                    result.Length = 2;
                    return result;
                }
                if (operands.First == OperandKind.HL && operands.Second == OperandKind.Immediate) {
                    // A 16-bit immediate from the second operand follows the two-byte base, low
                    // byte first: value 0x0100 with 13549 (0x34ED) gives 0x010034ED.
                    result.Bytes = 13549u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                    result.Length = 4;
                    return result;
                }
                if (operands.First == OperandKind.DE && operands.Second == OperandKind.Immediate) {
                    result.Bytes = 13805u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                    result.Length = 4;
                    return result;
                }
                if (operands.First == OperandKind.BC && operands.Second == OperandKind.Immediate) {
                    result.Bytes = 14061u | (operands.SecondValue & 255u) << 16 | (operands.SecondValue & 65280u) << 16;
                    result.Length = 4;
                    return result;
                }
            }
            // The table is skipped only for kind A with no second operand. Every other pair is
            // looked up at row first kind, column second kind.
            if (operands.First != OperandKind.A || operands.Second != OperandKind.None) {
                // Index is first * 29 + second; for example, kinds 0 and 22 give index 22, which
                // holds 134, a one-byte code.
                uint code = addOpcodes[(int)operands.First * 29 + (int)operands.Second];
                if (code != 0u) {
                    result.Bytes = code;
                    result.Length = 1;
                    if ((code & 65280u) != 0u) {
                        result.Length = 2;
                    }
                    return result;
                }
                // If the table entry is zero and the first kind is A, the displacement and
                // immediate forms take their value from the second operand's SecondValue.
                if (operands.First == OperandKind.A) {
                    switch (operands.Second) {
                        case OperandKind.IndexedIX:
                            result.Bytes = 34525u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        case OperandKind.IndexedIY:
                            result.Bytes = 34557u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        case OperandKind.Immediate:
                            result.Bytes = 198u | (operands.SecondValue & 255u) << 8;
                            result.Length = 2;
                            return result;
                    }
                }
            }
            Logger.Print(StringStore.StringTable.GetString580());
            result.Bytes = 0u;
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Same order of attempts as EncodeAdd without the Sequence-gated pairs: a lone immediate,
        /// then adcOpcodes at first * 29 + second, then displacement or immediate second operands
        /// after a first operand of kind A.
        /// </summary>
        private MachineCode EncodeAdc() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            if (operands.First == OperandKind.Immediate && operands.Second == OperandKind.None) {
                result.Bytes = 206u | (operands.FirstValue & 255u) << 8;
                result.Length = 2;
                return result;
            }
            if (operands.First != OperandKind.A || operands.Second != OperandKind.None) {
                uint code = adcOpcodes[(int)operands.First * 29 + (int)operands.Second];
                if (code != 0u) {
                    result.Bytes = code;
                    result.Length = 1;
                    if ((code & 65280u) != 0u) {
                        result.Length = 2;
                    }
                    return result;
                }
                if (operands.First == OperandKind.A) {
                    switch (operands.Second) {
                        case OperandKind.IndexedIX:
                            result.Bytes = 36573u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        case OperandKind.IndexedIY:
                            result.Bytes = 36605u | (operands.SecondValue & 255u) << 16;
                            result.Length = 3;
                            return result;
                        case OperandKind.Immediate:
                            result.Bytes = 206u | (operands.SecondValue & 255u) << 8;
                            result.Length = 2;
                            return result;
                    }
                }
            }
            Logger.Print(StringStore.StringTable.GetString581());
            result.Length = -1;
            result.Bytes = 0u;
            return result;
        }

        /// <summary>
        /// One-operand form only. A second operand is rejected first, and then the code comes from
        /// an immediate, the subOpcodes entry for the first kind, or a displacement form.
        /// </summary>
        private MachineCode EncodeSub() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString582());
                result.Length = -1;
                return result;
            }
            // operands.Second is already known to be OperandKind.None here, so only the first kind
            // decides; immediate 0x20 gives 0x20D6.
            if (operands.First == OperandKind.Immediate && operands.Second == OperandKind.None) {
                result.Bytes = 214u | (operands.FirstValue & 255u) << 8;
                result.Length = 2;
                return result;
            }
            if (operands.First == OperandKind.Error) return result;
            uint code = subOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 38621u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 38653u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                }
                Logger.Print(StringStore.StringTable.GetString583());
                result.Length = -1;
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Accepts three shapes: a lone immediate; a first operand of kind A followed by a
        /// register, displacement or immediate; and a first operand of kind HL followed by one of
        /// four kinds with fixed two-byte codes. sbcOpcodes is indexed by the second kind, unlike
        /// the single-operand tables.
        /// </summary>
        private MachineCode EncodeSbc() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Bytes = 0u;
            result.Length = -1;
            if (operands.First == OperandKind.Immediate && operands.Second == OperandKind.None) {
                result.Bytes = 222u | (operands.FirstValue & 255u) << 8;
                result.Length = 2;
                return result;
            }
            // operands.Second must not be the empty marker, so kind A on its own does not enter
            // this branch and ends at the error.
            if (operands.First == OperandKind.A && operands.Second != OperandKind.None) {
                if (operands.Second == OperandKind.Error) return result;
                uint code = sbcOpcodes[(int)operands.Second];
                if (code != 0u) {
                    result.Bytes = code;
                    result.Length = 1;
                    if ((code & 65280u) != 0u) {
                        result.Length = 2;
                    }
                    return result;
                }
                switch (operands.Second) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 40669u | (operands.SecondValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 40701u | (operands.SecondValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.Immediate:
                        result.Bytes = 222u | (operands.SecondValue & 255u) << 8;
                        result.Length = 2;
                        return result;
                }
            } else if (operands.First == OperandKind.HL) {
                switch (operands.Second) {
                    case OperandKind.BC:
                        result.Bytes = 17133u;
                        result.Length = 2;
                        return result;
                    case OperandKind.DE:
                        result.Bytes = 21229u;
                        result.Length = 2;
                        return result;
                    case OperandKind.HL:
                        result.Bytes = 25325u;
                        result.Length = 2;
                        return result;
                    case OperandKind.SP:
                        result.Bytes = 29421u;
                        result.Length = 2;
                        return result;
                }
            }
            Logger.Print(StringStore.StringTable.GetString584());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// andOpcodes is indexed by the first kind after any second operand is rejected. On a zero
        /// entry, IndexedIX and IndexedIY take their displacement from FirstValue, an immediate
        /// takes its low byte from FirstValue, and anything else is an error.
        /// </summary>
        private MachineCode EncodeAnd() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString585());
                result.Length = -1;
                return result;
            }
            if (operands.First == OperandKind.Error) return result;
            uint code = andOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 42717u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 42749u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.Immediate:
                        result.Bytes = 230u | (operands.FirstValue & 255u) << 8;
                        result.Length = 2;
                        return result;
                }
                Logger.Print(StringStore.StringTable.GetString586());
                result.Length = -1;
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using xorOpcodes and its own bases; immediate 0x0F gives
        /// 0x0FEE.
        /// </summary>
        private MachineCode EncodeXor() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString587());
                result.Length = -1;
                return result;
            }
            if (operands.First == OperandKind.Error) return result;
            uint code = xorOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 44765u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 44797u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.Immediate:
                        result.Bytes = 238u | (operands.FirstValue & 255u) << 8;
                        result.Length = 2;
                        return result;
                }
                Logger.Print(StringStore.StringTable.GetString588());
                result.Length = -1;
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using orOpcodes; immediate 1 gives 0x01F6.
        /// </summary>
        private MachineCode EncodeOr() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.Second != OperandKind.None) {
                Logger.Print(StringStore.StringTable.GetString589());
                result.Length = -1;
                return result;
            }
            if (operands.First == OperandKind.Error) return result;
            uint code = orOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 46813u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 46845u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.Immediate:
                        result.Bytes = 246u | (operands.FirstValue & 255u) << 8;
                        result.Length = 2;
                        return result;
                }
                Logger.Print(StringStore.StringTable.GetString590());
                result.Length = -1;
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Like EncodeAnd, but with no check on the second operand: whatever ParseOperandPair
        /// placed in Second is ignored, and only the first kind selects the code.
        /// </summary>
        private MachineCode EncodeCp() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.First == OperandKind.Error) return result;
            uint code = cpOpcodes[(int)operands.First];
            if (code == 0u) {
                switch (operands.First) {
                    case OperandKind.IndexedIX:
                        result.Bytes = 48861u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.IndexedIY:
                        result.Bytes = 48893u | (operands.FirstValue & 255u) << 16;
                        result.Length = 3;
                        return result;
                    case OperandKind.Immediate:
                        result.Bytes = 254u | (operands.FirstValue & 255u) << 8;
                        result.Length = 2;
                        return result;
                }
                Logger.Print(StringStore.StringTable.GetString591());
                result.Length = -1;
                return result;
            }
            result.Bytes = code;
            result.Length = 1;
            if ((code & 65280u) != 0u) {
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Looks up pushOpcodes by the first kind. A zero entry is valid only for an immediate,
        /// which gives a four-byte code; any other zero entry logs an error and leaves Length at
        /// -1.
        /// </summary>
        private MachineCode EncodePush() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.First == OperandKind.Error) return result;
            uint code = pushOpcodes[(int)operands.First];
            if (code == 0u) {
                if (operands.First == OperandKind.Immediate) {
                    // This immediate is packed high byte first: 0x1234 with base 35565 (0x8AED)
                    // gives 0x34128AED, emitted as 0xED, 0x8A, 0x12, 0x34. That is the reverse of
                    // the order used for the other 16-bit operands in this file.
                    result.Bytes = 35565u | (operands.FirstValue & 255u) << 24 | (operands.FirstValue & 65280u) << 8;
                    result.Length = 4;
                    return result;
                }
                Logger.Print(StringStore.StringTable.GetString592());
            } else {
                result.Bytes = code;
                result.Length = 1;
                if ((code & 65280u) != 0u) {
                    result.Length = 2;
                }
            }
            return result;
        }

        /// <summary>
        /// Table lookup only: popOpcodes by first kind, one or two bytes depending on the high
        /// byte, and an error for a zero entry.
        /// </summary>
        private MachineCode EncodePop() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.First == OperandKind.Error) return result;
            uint code = popOpcodes[(int)operands.First];
            if (code == 0u) {
                Logger.Print(StringStore.StringTable.GetString593());
            } else {
                result.Bytes = code;
                result.Length = 1;
                if ((code & 65280u) != 0u) {
                    result.Length = 2;
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes a return that is either unconditional or guarded by one of eight condition
        /// tokens. If LineNumber changes across the Context.NextToken() call, Context.UngetToken()
        /// is called and the single byte 201 is returned without examining the token.
        /// </summary>
        private MachineCode EncodeRet() {
            MachineCode result = new MachineCode();
            result.Length = -1;
            result.Bytes = 0u;
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber != start) {
                EngineState.Context.UngetToken();
                result.Bytes = 201u;
                result.Length = 1;
                return result;
            }
            // Each condition token maps to one of the eight single-byte codes from 192 to 248 in
            // steps of 8.
            switch (token) {
                case TokenKind.ConditionNZ:
                    result.Bytes = 192u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionZ:
                    result.Bytes = 200u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionNC:
                    result.Bytes = 208u;
                    result.Length = 1;
                    return result;
                case TokenKind.RegisterC:
                    result.Bytes = 216u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionPE:
                    result.Bytes = 232u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionPO:
                    result.Bytes = 224u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionP:
                    result.Bytes = 240u;
                    result.Length = 1;
                    return result;
                case TokenKind.ConditionM:
                    result.Bytes = 248u;
                    result.Length = 1;
                    return result;
            }
            // An unrecognised token with LineNumber unchanged calls Context.UngetToken() and logs
            // an error.
            EngineState.Context.UngetToken();
            Logger.Print(StringStore.StringTable.GetString594());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Three shapes: an absolute target, a bracketed indirect target, and a condition, comma
        /// and target. A Number or Identifier token starts the absolute form; otherwise a true
        /// Context.Accept(',') selects the conditional form and a false one the bracketed form.
        /// </summary>
        private MachineCode EncodeJp() {
            MachineCode result = new MachineCode();
            result.Length = -1;
            result.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                // Only the low 16 bits of the long are used: address 0x1234 gives 195 | 0x3400 |
                // 0x120000 = 0x1234C3, emitted as 0xC3, 0x34, 0x12.
                result.Bytes = 195u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                result.Length = 3;
                return result;
            }
            if (!EngineState.Context.Accept(',')) {
                // Bracketed form: after token LeftParen, the inner token must be followed by a true
                // Context.Accept(')'), and it picks a one- or two-byte code that carries no operand
                // value.
                if (token == TokenKind.LeftParen) {
                    TokenKind target = EngineState.Context.NextToken();
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.RegisterHL:
                                result.Bytes = 233u;
                                result.Length = 1;
                                return result;
                            case TokenKind.RegisterIX:
                                result.Bytes = 59869u;
                                result.Length = 2;
                                // A second Context.Accept(')') call follows the two-byte forms; its
                                // result is ignored, so the code is returned either way.
                                EngineState.Context.Accept(')');
                                return result;
                            case TokenKind.RegisterIY:
                                result.Bytes = 59901u;
                                result.Length = 2;
                                EngineState.Context.Accept(')');
                                return result;
                            case TokenKind.RegisterC:
                                result.Bytes = 39149u;
                                result.Length = 2;
                                EngineState.Context.Accept(')');
                                return result;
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
                        result.Bytes = 194u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionZ:
                        result.Bytes = 202u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionNC:
                        result.Bytes = 210u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.RegisterC:
                        result.Bytes = 218u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionPE:
                        result.Bytes = 234u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionPO:
                        result.Bytes = 226u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionP:
                        result.Bytes = 242u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionM:
                        result.Bytes = 250u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    default:
                        // An unknown condition calls Context.UngetToken() and falls through to the
                        // error.
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(StringStore.StringTable.GetString595());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Parses like the absolute and conditional forms of EncodeJp, with base 205 for the plain
        /// form and 196 to 252 for the conditions. There is no bracketed form, so everything else
        /// is an error.
        /// </summary>
        private MachineCode EncodeCall() {
            MachineCode result = new MachineCode();
            result.Length = -1;
            result.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                result.Bytes = 205u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                result.Length = 3;
                return result;
            }
            if (EngineState.Context.Accept(',')) {
                long address = EngineState.Context.Evaluate(false);
                switch (token) {
                    case TokenKind.ConditionNZ:
                        result.Bytes = 196u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionZ:
                        result.Bytes = 204u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionNC:
                        result.Bytes = 212u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.RegisterC:
                        result.Bytes = 220u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionPE:
                        result.Bytes = 236u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionPO:
                        result.Bytes = 228u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionP:
                        result.Bytes = 244u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    case TokenKind.ConditionM:
                        result.Bytes = 252u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        result.Length = 3;
                        return result;
                    default:
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(StringStore.StringTable.GetString596());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Accepts only one of the eight multiples of 8 from 0 to 56; the one-byte code is 199 plus
        /// the value, so 24 gives 223.
        /// </summary>
        private MachineCode EncodeRst() {
            MachineCode result = new MachineCode();
            // Length starts at 1 so the matching cases only need to set Bytes; the failure path
            // resets it to -1.
            result.Length = 1;
            result.Bytes = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.Number || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long vector = EngineState.Context.Evaluate(false);
                switch (vector) {
                    case 0L:
                        result.Bytes = 199u;
                        return result;
                    case 8L:
                        result.Bytes = 207u;
                        return result;
                    case 16L:
                        result.Bytes = 215u;
                        return result;
                    case 24L:
                        result.Bytes = 223u;
                        return result;
                    case 32L:
                        result.Bytes = 231u;
                        return result;
                    case 40L:
                        result.Bytes = 239u;
                        return result;
                    case 48L:
                        result.Bytes = 247u;
                        return result;
                    case 56L:
                        result.Bytes = 255u;
                        return result;
                }
            } else {
                // A token that does not start an expression calls Context.UngetToken() and reports
                // the same error as an unlisted value.
                EngineState.Context.UngetToken();
            }
            Logger.Print(StringStore.StringTable.GetString597());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Requires a true Context.Accept('(') first. Inside the bracket, a RegisterC token leads
        /// to the register-source forms, and anything else is treated as a port expression for the
        /// two-byte immediate-port form.
        /// </summary>
        private MachineCode EncodeOut() {
            MachineCode result = new MachineCode();
            result.Length = -1;
            result.Bytes = 0u;
            if (EngineState.Context.Accept('(')) {
                TokenKind token = EngineState.Context.NextToken();
                if (token == TokenKind.RegisterC) {
                    // After ')' and ',' succeed, the source register token picks one fixed
                    // two-byte code; no operand value is encoded.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',')) {
                        token = EngineState.Context.NextToken();
                        switch (token) {
                            case TokenKind.RegisterA:
                                result.Bytes = 31213u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterB:
                                result.Bytes = 16877u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterC:
                                result.Bytes = 18925u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterD:
                                result.Bytes = 20973u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterE:
                                result.Bytes = 23021u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterH:
                                result.Bytes = 25069u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterL:
                                result.Bytes = 27117u;
                                result.Length = 2;
                                return result;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    long port = EngineState.Context.Evaluate(false);
                    // Ports outside 0..255 log their own error and return with Length -1 before the
                    // closing bracket is checked.
                    if (port < 0L || port > 255L) {
                        Logger.Print(StringStore.StringTable.GetString598());
                        return result;
                    }
                    // The source after the comma must be the RegisterA token; port 0xFE gives 211 |
                    // 0xFE00 = 0xFED3.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',') && EngineState.Context.NextToken() == TokenKind.RegisterA) {
                        result.Bytes = 211u | (uint)(port << 8);
                        result.Length = 2;
                        return result;
                    }
                }
            }
            Logger.Print(StringStore.StringTable.GetString599());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// Takes the destination TokenKind first, then requires ',' and '('. A RegisterC token
        /// inside the bracket selects a two-byte code by destination; otherwise, for RegisterA
        /// only, a port expression closed by ')' produces 219 followed by the port byte.
        /// </summary>
        private MachineCode EncodeIn() {
            MachineCode result = new MachineCode();
            result.Length = -1;
            result.Bytes = 0u;
            TokenKind target = EngineState.Context.NextToken();
            if (EngineState.Context.Accept(',') && EngineState.Context.Accept('(')) {
                if (EngineState.Context.NextToken() == TokenKind.RegisterC) {
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.RegisterA:
                                result.Bytes = 30957u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterB:
                                result.Bytes = 16621u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterC:
                                result.Bytes = 18669u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterD:
                                result.Bytes = 20717u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterE:
                                result.Bytes = 22765u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterH:
                                result.Bytes = 24813u;
                                result.Length = 2;
                                return result;
                            case TokenKind.RegisterL:
                                result.Bytes = 26861u;
                                result.Length = 2;
                                return result;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    // The port is not range-checked here. port << 8 is cast to uint and only two
                    // bytes are emitted, so only the port's low eight bits reach the output; for
                    // example, 0x1FE emits 0xDB, 0xFE.
                    long port = EngineState.Context.Evaluate(false);
                    if (EngineState.Context.Accept(')') && target == TokenKind.RegisterA) {
                        result.Bytes = 219u | (uint)(port << 8);
                        result.Length = 2;
                        return result;
                    }
                }
            }
            Logger.Print(StringStore.StringTable.GetString600());
            result.Length = -1;
            return result;
        }

        /// <summary>
        /// The single operand must be an immediate of 0, 1 or 2, each with its own two-byte code.
        /// Anything else, including an operand that failed to parse, logs an error and returns
        /// Length -1.
        /// </summary>
        private MachineCode EncodeInterruptMode() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.First == OperandKind.Immediate) {
                switch (operands.FirstValue) {
                    case 0:
                        result.Bytes = 18157u;
                        result.Length = 2;
                        return result;
                    case 1:
                        result.Bytes = 22253u;
                        result.Length = 2;
                        return result;
                    case 2:
                        result.Bytes = 24301u;
                        result.Length = 2;
                        return result;
                }
            }
            Logger.Print(StringStore.StringTable.GetString601());
            return result;
        }

        /// <summary>
        /// Shared by the eight shift and rotate statements, each passing its own 29-entry table
        /// indexed by the first kind. Entries whose top byte is zero are emitted as two bytes.
        /// Entries with a nonzero top byte are four-byte displacement templates whose byte 2 is
        /// zero, ready for the displacement from FirstValue.
        /// </summary>
        private MachineCode EncodeCbOperation(uint[] opcodes) {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            if (operands.First == OperandKind.Error) return result;
            uint code = opcodes[(int)operands.First];
            if (code == 0u) {
                Logger.Print(StringStore.StringTable.GetString602());
                return result;
            }
            // Length is set to 2 for all other entries, e.g. 1995 (0x07CB) emits 0xCB, 0x07; only
            // the top-byte test below can raise it to 4.
            result.Length = 2;
            result.Bytes = code;
            // Example: rlcOpcodes[23] is 100715485, i.e. 0x0600CBDD; displacement 4 gives
            // 0x0604CBDD, emitted as 0xDD, 0xCB, 0x04, 0x06.
            if ((code & 4278190080u) != 0u) {
                result.Bytes = code | (operands.FirstValue & 255u) << 16;
                result.Length = 4;
            }
            return result;
        }

        /// <summary>
        /// Shared by the three bit-number statements. The first operand's value FirstValue is the
        /// bit number and selects a 29-entry row; the second operand's kind selects the column, and
        /// its value SecondValue supplies any displacement.
        /// </summary>
        private MachineCode EncodeBitOperation(uint[] opcodes) {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = -1;
            result.Bytes = 0u;
            // Bit numbers above 7 give code 0 and the error, as do a missing or failed second
            // operand and negative values, which the ushort cast in ParseOperand turns into large
            // ones. Example: bit 3 with kind 22 reads index 3 * 29 + 22 = 109 of the bit table,
            // 24267 (0x5ECB), emitted as 0xCB, 0x5E.
            uint code = operands.FirstValue <= 7 && operands.Second > OperandKind.None && operands.Second < OperandKind.Error ? opcodes[operands.FirstValue * 29 + (int)operands.Second] : 0u;
            if (code == 0u) {
                Logger.Print(StringStore.StringTable.GetString602());
                return result;
            }
            result.Length = 2;
            result.Bytes = code;
            if ((code & 4278190080u) != 0u) {
                result.Bytes = code | (operands.SecondValue & 255u) << 16;
                result.Length = 4;
            }
            return result;
        }

        /// <summary>
        /// Reached only when EngineState.Sign is nonzero. The first operand must be an immediate
        /// register number. The second is either kind A, giving a three-byte form, or an immediate,
        /// giving a four-byte form with the register byte followed by the value byte.
        /// </summary>
        private MachineCode EncodeNextReg() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = 3;
            result.Bytes = 0u;
            if (operands.First != OperandKind.Immediate || (operands.Second != OperandKind.A && operands.Second != OperandKind.Immediate)) {
                Logger.Print(StringStore.StringTable.GetString603());
                result.Bytes = 37357u;
                result.Length = 3;
                return result;
            }
            if (operands.Second == OperandKind.A) {
                // 37613 is 0x92ED, so register 7 gives 0x0792ED, emitted as 0xED, 0x92, 0x07.
                result.Bytes = 37613u | (operands.FirstValue & 255u) << 16;
                result.Length = 3;
                return result;
            }
            // Register numbers or values above 255 are rejected only when EngineState.Pass is 2;
            // otherwise each is cut to its low byte.
            if (EngineState.Pass == 2) {
                if (operands.FirstValue > 255 || operands.SecondValue > 255) {
                    Logger.Print(StringStore.StringTable.GetString604());
                    return result;
                }
            }
            // Register 0x15 and value 0x80 with base 37357 (0x91ED) give 0x801591ED, emitted as
            // 0xED, 0x91, 0x15, 0x80.
            result.Bytes = 37357u | (operands.FirstValue & 255u) << 16 | (operands.SecondValue & 255u) << 24;
            result.Length = 4;
            return result;
        }

        /// <summary>
        /// Accepts only a first operand of kind A and returns the fixed two-byte code 9453; the
        /// second operand is not checked.
        /// </summary>
        private MachineCode EncodeMirror() {
            OperandPair operands = this.ParseOperandPair();
            MachineCode result = new MachineCode();
            result.Length = 2;
            if (operands.First != OperandKind.A) {
                Logger.Print(StringStore.StringTable.GetString605());
                result.Bytes = 0u;
                return result;
            }
            result.Bytes = 9453u;
            result.Length = 2;
            return result;
        }

        /// <summary>
        /// Takes an immediate whose low byte follows the two-byte base 10221 (0x27ED), so value
        /// 0x0F gives 0x0F27ED.
        /// </summary>
        private MachineCode EncodeTest() {
            MachineCode result = new MachineCode();
            OperandPair operands = this.ParseOperandPair();
            result.Length = 2;
            if (operands.First != OperandKind.Immediate) {
                Logger.Print(StringStore.StringTable.GetString606());
                result.Bytes = 0u;
                result.Length = 3;
                return result;
            }
            result.Bytes = 10221u | (operands.FirstValue & 255u) << 16;
            result.Length = 3;
            return result;
        }

        /// <summary>
        /// The caller places the statement's two-byte code in result.Bytes before calling. This
        /// method only checks that the operands are kinds DE then B, clears Bytes if they are not,
        /// and always sets Length to 2.
        /// </summary>
        private MachineCode EncodeBarrelShift(MachineCode result) {
            result.Length = 2;
            OperandPair operands = this.ParseOperandPair();
            if (operands.First != OperandKind.DE || operands.Second != OperandKind.B) {
                Logger.Print(StringStore.StringTable.GetString607());
                result.Bytes = 0u;
                result.Length = 2;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the statement token. Instructions with operands go to their encoders, and
        /// operand-free ones return a fixed code here. Cases inside if blocks exist only when
        /// EngineState.Sequence (or, for NextReg, EngineState.Sign) is nonzero; otherwise they
        /// break to the same error as an unlisted token.
        /// </summary>
        private MachineCode EncodeStatement(TokenKind token) {
            MachineCode result = new MachineCode();
            // The defaults give Length 0, which Emit skips just as it skips a failure.
            result.Length = 0;
            result.Bytes = 0u;
            switch (token) {
                case TokenKind.Nop:
                    // The Nop token encodes to a single zero byte.
                    result.Bytes = 0u;
                    result.Length = 1;
                    return result;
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
                    result.Bytes = 43757u;
                    result.Length = 2;
                    return result;
                case TokenKind.Indr:
                    result.Bytes = 47853u;
                    result.Length = 2;
                    return result;
                case TokenKind.Ini:
                    result.Bytes = 41709u;
                    result.Length = 2;
                    return result;
                case TokenKind.Inir:
                    result.Bytes = 45805u;
                    result.Length = 2;
                    return result;
                case TokenKind.Daa:
                    result.Bytes = 39u;
                    result.Length = 1;
                    return result;
                case TokenKind.Rlca:
                    result.Bytes = 7u;
                    result.Length = 1;
                    return result;
                case TokenKind.Ei:
                    result.Bytes = 251u;
                    result.Length = 1;
                    return result;
                case TokenKind.Di:
                    result.Bytes = 243u;
                    result.Length = 1;
                    return result;
                case TokenKind.Exx:
                    result.Bytes = 217u;
                    result.Length = 1;
                    return result;
                case TokenKind.Halt:
                    result.Bytes = 118u;
                    result.Length = 1;
                    return result;
                case TokenKind.Rrca:
                    result.Bytes = 15u;
                    result.Length = 1;
                    return result;
                case TokenKind.Rla:
                    result.Bytes = 23u;
                    result.Length = 1;
                    return result;
                case TokenKind.Rra:
                    result.Bytes = 31u;
                    result.Length = 1;
                    return result;
                case TokenKind.Cpl:
                    result.Bytes = 47u;
                    result.Length = 1;
                    return result;
                case TokenKind.Scf:
                    result.Bytes = 55u;
                    result.Length = 1;
                    return result;
                case TokenKind.Ccf:
                    result.Bytes = 63u;
                    result.Length = 1;
                    return result;
                case TokenKind.Reti:
                    result.Bytes = 19949u;
                    result.Length = 2;
                    return result;
                case TokenKind.Retn:
                    result.Bytes = 17901u;
                    result.Length = 2;
                    return result;
                case TokenKind.Outi:
                    result.Bytes = 41965u;
                    result.Length = 2;
                    return result;
                case TokenKind.Outd:
                    result.Bytes = 44013u;
                    result.Length = 2;
                    return result;
                case TokenKind.Cpd:
                    result.Bytes = 43501u;
                    result.Length = 2;
                    return result;
                case TokenKind.Cpdr:
                    result.Bytes = 47597u;
                    result.Length = 2;
                    return result;
                case TokenKind.Cpi:
                    result.Bytes = 41453u;
                    result.Length = 2;
                    return result;
                case TokenKind.Cpir:
                    result.Bytes = 45549u;
                    result.Length = 2;
                    return result;
                case TokenKind.Ldd:
                    result.Bytes = 43245u;
                    result.Length = 2;
                    return result;
                case TokenKind.Lddr:
                    result.Bytes = 47341u;
                    result.Length = 2;
                    return result;
                case TokenKind.Ldi:
                    result.Bytes = 41197u;
                    result.Length = 2;
                    return result;
                case TokenKind.Ldir:
                    result.Bytes = 45293u;
                    result.Length = 2;
                    return result;
                case TokenKind.Neg:
                    result.Bytes = 17645u;
                    result.Length = 2;
                    return result;
                case TokenKind.Otdr:
                    result.Bytes = 48109u;
                    result.Length = 2;
                    return result;
                case TokenKind.Otir:
                    result.Bytes = 46061u;
                    result.Length = 2;
                    return result;
                case TokenKind.Rld:
                    result.Bytes = 28653u;
                    result.Length = 2;
                    return result;
                case TokenKind.Rrd:
                    result.Bytes = 26605u;
                    result.Length = 2;
                    return result;
                case TokenKind.Ldix:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 42221u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Ldirx:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 46317u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Lddx:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 44269u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Lddrx:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 48365u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Ldpirx:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 47085u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Mul:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 12525u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.NextReg:
                    if (EngineState.Sign != 0) {
                        return this.EncodeNextReg();
                    }
                    break;
                case TokenKind.SwapNib:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 9197u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.OutInb:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 37101u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.PixelDn:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 37869u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.PixelAd:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 38125u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.SetAE:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 38381u;
                        result.Length = 2;
                        return result;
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
                        result.Bytes = 42477u;
                        result.Length = 2;
                        return result;
                    }
                    break;
                case TokenKind.Bsla:
                    if (EngineState.Sequence != 0) {
                        // The code is stored before EncodeBarrelShift runs, so a passing operand
                        // check returns it unchanged.
                        result.Bytes = 10477u;
                        return this.EncodeBarrelShift(result);
                    }
                    break;
                case TokenKind.Bsra:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 10733u;
                        return this.EncodeBarrelShift(result);
                    }
                    break;
                case TokenKind.Bsrl:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 10989u;
                        return this.EncodeBarrelShift(result);
                    }
                    break;
                case TokenKind.Bsrf:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 11245u;
                        return this.EncodeBarrelShift(result);
                    }
                    break;
                case TokenKind.Brlc:
                    if (EngineState.Sequence != 0) {
                        result.Bytes = 11501u;
                        return this.EncodeBarrelShift(result);
                    }
                    break;
            }
            // Unknown or disabled tokens log a message formatted with Context.TokenText, then
            // Context.SkipToEndOfLine() is called; result still has Length 0.
            Logger.Print(string.Format(StringStore.StringTable.GetString608(), EngineState.Context.TokenText));
            EngineState.Context.SkipToEndOfLine();
            return result;
        }

        /// <summary>
        /// Encodes the statement and writes its bytes through Driver.EmitByte, starting with the
        /// low byte of Bytes. For each byte written, EngineState.Address and
        /// EngineState.MemoryOffset each go up by one, so a three-byte result advances both by 3.
        /// Returns the token it was given.
        /// </summary>
        public override TokenKind Emit(TokenKind token) {
            MachineCode result = this.EncodeStatement(token);
            // Both a failure (-1) and an empty result (0) skip emission and leave the counters
            // unchanged.
            if (result.Length <= 0) {
                return token;
            }
            uint code = result.Bytes;
            // Example: Bytes = 0x1234C3 with Length 3 emits 0xC3, 0x34, 0x12; bytes of Bytes beyond
            // Length are never written.
            for (int i = 0; i < result.Length; i++) {
                Driver.EmitByte((int)code & 255);
                code >>= 8;
                EngineState.Address++;
                EngineState.MemoryOffset++;
            }
            return token;
        }

        /// <summary>
        /// Runs the same encoding, including operand parsing and error logging, but writes no
        /// bytes; EngineState.Address and EngineState.MemoryOffset are each increased by
        /// result.Length in a single step, and left unchanged on a failure (-1), as in Emit.
        /// </summary>
        public override TokenKind Measure(TokenKind token) {
            MachineCode result = this.EncodeStatement(token);
            if (result.Length > 0) {
                EngineState.Address += result.Length;
                EngineState.MemoryOffset += result.Length;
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
        /// read after a first operand of kind A.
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
