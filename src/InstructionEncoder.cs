/*
 * Encodes one assembly statement at a time into up to four Z80 machine-code bytes packed into a
 * uint, lowest byte first. Emit and Measure both call EncodeStatement, which dispatches
 * on the statement token to a per-instruction encoder; most encoders get their operands from
 * ParseOperandPair and ParseOperand, which classify the tokens coming from EngineState.Context
 * into an OperandKind plus a 16-bit value. Each encoder then either finds the code in a fixed
 * table indexed by operand kinds or ORs immediates, displacements and addresses into a base value.
 * It returns an N whose A holds the bytes and whose lq holds the byte count, or -1 after logging
 * an error. Emit writes those bytes and advances EngineState.Limit and Line once per byte,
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
        /// Classifies one operand into an m, setting A to an OperandKind and lo to its value,
        /// address or displacement, and leaving a and lp at their starting values. Any token
        /// sequence it does not recognise ends at the shared exit, which sets A to OperandKind.p
        /// and logs one message.
        /// </summary>
        private m ParseOperand() {
            m parm = new m();
            // This file uses OperandKind.A to mark an absent operand: ParseOperandPair leaves a at
            // this value when no second operand follows, and the single-operand encoders reject
            // any other value in a.
            parm.A = OperandKind.A;
            parm.lo = 0;
            parm.a = OperandKind.A;
            parm.lp = 0;
            // LineNumber is saved here and compared after the Context.NextToken() call; every accepted path
            // requires it to be unchanged, and a changed LineNumber goes straight to the OperandKind.p
            // error at the end.
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber == start) {
                // For these twelve token kinds, Context.UngetToken() is called and the long from
                // Context.Evaluate(false) becomes an immediate; the cast to ushort keeps it modulo 65536,
                // so 70000 becomes 4464 and -1 becomes 65535.
                if (token == TokenKind.d || token == TokenKind.Identifier || token == TokenKind.l || token == TokenKind.L || token == TokenKind.aj || token == TokenKind.aK || token == TokenKind.ac || token == TokenKind.o || token == TokenKind.Y || token == TokenKind.az || token == TokenKind.am || token == TokenKind.aN) {
                    EngineState.Context.UngetToken();
                    long value = EngineState.Context.Evaluate(false);
                    parm.A = OperandKind.O;
                    parm.lo = (ushort)value;
                    return parm;
                } else if (token == TokenKind.StringLiteral) {
                    parm.A = OperandKind.O;
                    parm.lo = 0;
                    int length = EngineState.Context.TokenText.Length;
                    if (length == 1) {
                        parm.lo = EngineState.Context.TokenText[0];
                    } else if (length == 2) {
                        parm.lo = (ushort)(EngineState.Context.TokenText[0] << 8);
                        parm.lo |= EngineState.Context.TokenText[1];
                    } else {
                        // Any other length, including zero, logs an error but still returns kind O
                        // with value 0, so callers see an ordinary immediate of 0 rather than
                        // OperandKind.p.
                        Logger.Print(new object[] { StringStore.StringTable.GetString568() });
                    }
                    return parm;
                } else if (token == TokenKind.K) {
                    TokenKind inner = EngineState.Context.NextToken();
                    if (inner == TokenKind.dn) {
                        if (EngineState.Context.Accept(')')) {
                            parm.A = OperandKind.k;
                            return parm;
                        }
                    } else if (inner == TokenKind.dO) {
                        if (EngineState.Context.Accept(')')) {
                            parm.A = OperandKind.L;
                            return parm;
                        }
                    } else if (inner == TokenKind.@do) {
                        if (EngineState.Context.Accept(')')) {
                            parm.A = OperandKind.l;
                            return parm;
                        }
                    } else if (inner == TokenKind.dQ) {
                        if (EngineState.Context.Accept(')')) {
                            parm.A = OperandKind.n;
                            return parm;
                        }
                    } else if (inner == TokenKind.dP || inner == TokenKind.dp) {
                        long offset = 0L;
                        TokenKind next = EngineState.Context.NextToken();
                        if (next == TokenKind.l || next == TokenKind.L) {
                            offset = EngineState.Context.Evaluate(false);
                            // Example: an L token followed by 3 gives an offset of -3, which the
                            // masking below stores as 253.
                            if (next == TokenKind.L) {
                                offset = -offset;
                            }
                            next = EngineState.Context.NextToken();
                        }
                        // Only the low eight bits of the displacement are kept and no range check
                        // is made here, so 300 would be stored as 44.
                        if (next == TokenKind.k && EngineState.Context.LineNumber == start) {
                            parm.lo = (ushort)(offset & 255L);
                            // dP yields OperandKind.M and dp yields m; the encoders place lo as
                            // byte 2 of the instruction for these kinds.
                            if (inner == TokenKind.dP) {
                                parm.A = OperandKind.M;
                            }
                            if (inner == TokenKind.dp) {
                                parm.A = OperandKind.m;
                            }
                            return parm;
                        }
                    } else if ((inner == TokenKind.d || inner == TokenKind.Identifier) && EngineState.Context.LineNumber == start) {
                        EngineState.Context.UngetToken();
                        long address = EngineState.Context.Evaluate(false);
                        inner = EngineState.Context.NextToken();
                        if (inner == TokenKind.k && EngineState.Context.LineNumber == start) {
                            parm.lo = (ushort)(address & 65535L);
                            parm.A = OperandKind.o;
                            return parm;
                        }
                    }
                } else {
                    // Unbracketed register tokens map one-to-one onto OperandKind values with no
                    // value attached. Any token not listed, and any bracketed form whose closing
                    // check failed, falls through to the p error.
                    switch (token) {
                        case TokenKind.dN:
                            parm.A = OperandKind.h;
                            return parm;
                        case TokenKind.dn:
                            parm.A = OperandKind.I;
                            return parm;
                        case TokenKind.dO:
                            parm.A = OperandKind.i;
                            return parm;
                        case TokenKind.@do:
                            parm.A = OperandKind.J;
                            return parm;
                        case TokenKind.dP:
                            parm.A = OperandKind.j;
                            return parm;
                        case TokenKind.dp:
                            parm.A = OperandKind.K;
                            return parm;
                        case TokenKind.dQ:
                            parm.A = OperandKind.N;
                            return parm;
                        case TokenKind.dq:
                            parm.A = OperandKind.k;
                            return parm;
                        case TokenKind.dR:
                            parm.A = OperandKind.L;
                            return parm;
                        case TokenKind.dr:
                            parm.A = OperandKind.l;
                            return parm;
                        case TokenKind.dS:
                            parm.A = OperandKind.n;
                            return parm;
                        case TokenKind.aF:
                            parm.A = OperandKind.a;
                            return parm;
                        case TokenKind.dt:
                            parm.A = OperandKind.H;
                            return parm;
                        case TokenKind.dU:
                            parm.A = OperandKind.B;
                            return parm;
                        case TokenKind.du:
                            parm.A = OperandKind.b;
                            return parm;
                        case TokenKind.dV:
                            parm.A = OperandKind.C;
                            return parm;
                        case TokenKind.dv:
                            parm.A = OperandKind.c;
                            return parm;
                        case TokenKind.dW:
                            parm.A = OperandKind.D;
                            return parm;
                        case TokenKind.dw:
                            parm.A = OperandKind.d;
                            return parm;
                        case TokenKind.dx:
                            parm.A = OperandKind.e;
                            return parm;
                        case TokenKind.dY:
                            parm.A = OperandKind.F;
                            return parm;
                        case TokenKind.dy:
                            parm.A = OperandKind.f;
                            return parm;
                        case TokenKind.dZ:
                            parm.A = OperandKind.G;
                            return parm;
                        case TokenKind.dz:
                            parm.A = OperandKind.g;
                            return parm;
                        case TokenKind.dX:
                            parm.A = OperandKind.E;
                            return parm;
                    }
                }
            }
            // Single failure exit. Kind p is what ParseOperandPair tests to stop before trying a
            // second operand.
            parm.A = OperandKind.p;
            Logger.Print(new object[] { StringStore.StringTable.GetString529() });
            return parm;
        }

        /// <summary>
        /// Reads one or two operands and merges them into one m: A and lo describe the first
        /// operand, a and lp the second. With one operand, a stays OperandKind.A, which
        /// single-operand encoders test to reject extra operands and which the two-kind tables use
        /// as a column index.
        /// </summary>
        private m ParseOperandPair() {
            m first;
            m second = new m();
            m pair = new m();
            // The presets ensure that a one-operand or failed parse still returns a defined second
            // kind and a value of zero.
            pair.A = OperandKind.A; pair.lo = 0; pair.a = OperandKind.A; pair.lp = 0;
            int start = EngineState.Context.LineNumber;
            first = this.ParseOperand();
            // A failed first operand is returned at once with kind p, already logged, so no second
            // operand is attempted.
            if (first.A == OperandKind.p) {
                return first;
            }
            TokenKind token = EngineState.Context.NextToken();
            // A second operand is read only if LineNumber still equals its value from before the first
            // operand, and either this token is Comma or Context.ie is dQ. Otherwise Context.UngetToken() is
            // called and the first operand is returned alone.
            if (EngineState.Context.LineNumber != start || token != TokenKind.Comma && EngineState.Context.ie != TokenKind.dQ) {
                EngineState.Context.UngetToken();
                return first;
            }
            // When Context.ie is dQ, the second operand is set to kind N with value 0 without
            // calling ParseOperand again.
            if (EngineState.Context.ie == TokenKind.dQ) {
                second.A = OperandKind.N;
                second.lo = 0;
            } else {
                second = this.ParseOperand();
            }
            // The second operand's kind and value move into a and lp; the second parse's own a and
            // lp are discarded.
            pair.A = first.A;
            pair.lo = first.lo;
            pair.a = second.A;
            pair.lp = second.lo;
            return pair;
        }

        /// <summary>
        /// Encodes the load statement from the operand pair. Pairs whose kinds both lie in 0..12
        /// are looked up in loadOpcodes. All other pairs go through a nested switch on the first
        /// kind and then the second, where values are ORed into fixed bases. A pair matched in
        /// neither place logs an error and returns lq -1.
        /// </summary>
        private N EncodeLoad() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            // Example: kinds 2 and 5 read loadOpcodes[2 * 13 + 5], index 31, which holds 76 as a
            // one-byte code. A zero entry does not fall into the switch; it goes straight to the
            // error at the end.
            if ((int)parm.A >= 0 && (int)parm.A <= 12 && (int)parm.a >= 0 && (int)parm.a <= 12) {
                seq.A = loadOpcodes[(int)parm.A * 13 + (int)parm.a];
                if (seq.A != 0u) {
                    seq.lq = 1;
                    // A nonzero second byte makes the code two bytes long; for example, 24557 is
                    // 0x5FED and is emitted as 0xED, then 0x5F.
                    if ((seq.A & 65280u) != 0u) {
                        seq.lq++;
                    }
                    return seq;
                }
            } else {
                // Reached when either kind lies outside 0..12. Each inner case fixes the byte
                // count that Emit will write, and an unmatched inner case breaks out to the
                // error.
                switch (parm.A) {
                    case OperandKind.a:
                        switch (parm.a) {
                            case OperandKind.k:
                                seq.A = 10u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.L:
                                seq.A = 26u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.l:
                                seq.A = 126u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                // Displacement form: the two base bytes come first and the low
                                // byte of lp goes into byte 2, so 32477 (0x7EDD) with displacement
                                // 5 becomes 0x057EDD, emitted as 0xDD, 0x7E, 0x05.
                                seq.A = 32477u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 32509u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                // Immediate form: only the low byte of lp follows the one-byte
                                // base, so 0x1234 gives 0x343E; no range check is made.
                                seq.A = 62u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                            case OperandKind.o:
                                // Address form: lp's low byte moves to byte 1 and its high byte to
                                // byte 2, so address 0x4000 gives 0x40003A, emitted as 0x3A, 0x00,
                                // 0x40.
                                seq.A = 58u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                        }
                        break;
                    // The register cases B through d all follow one pattern: the bracketed l kind
                    // as one byte, the two displacement kinds with lp in byte 2, and an immediate
                    // with lp's low byte in byte 1. Only the base values differ.
                    case OperandKind.B:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 70u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 18141u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 18173u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 6u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.b:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 78u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 20189u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 20221u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 14u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.C:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 86u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 22237u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 22269u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 22u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.c:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 94u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 24285u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 24317u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 30u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.D:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 102u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 26333u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 26365u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 38u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.d:
                        switch (parm.a) {
                            case OperandKind.l:
                                seq.A = 110u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.M:
                                seq.A = 28381u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.m:
                                seq.A = 28413u | (parm.lp & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 46u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.F:
                        // These four first kinds accept only an immediate, whose low byte is
                        // placed after the two-byte base, making three bytes.
                        if (parm.a == OperandKind.O) {
                            seq.A = 11997u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.f:
                        if (parm.a == OperandKind.O) {
                            seq.A = 9949u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.G:
                        if (parm.a == OperandKind.O) {
                            seq.A = 12029u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.g:
                        if (parm.a == OperandKind.O) {
                            seq.A = 9981u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        }
                        break;
                    case OperandKind.I:
                        switch (parm.a) {
                            case OperandKind.O:
                                // A 16-bit immediate after a one-byte base: 0xABCD gives 0xABCD01,
                                // emitted as 0x01, 0xCD, 0xAB.
                                seq.A = 1u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.o:
                                // With a two-byte base the address is shifted by 16 rather than 8,
                                // giving four bytes: 19437 (0x4BED) with address 0x1234 becomes
                                // 0x12344BED.
                                seq.A = 19437u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.i:
                        switch (parm.a) {
                            case OperandKind.O:
                                seq.A = 17u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.o:
                                seq.A = 23533u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.J:
                        switch (parm.a) {
                            case OperandKind.N:
                                // This pair encodes only when EngineState.Sequence is 0, unlike
                                // the other Sequence checks in this file, which require a nonzero
                                // value; otherwise the case breaks out to the error.
                                if (EngineState.Sequence == 0) {
                                    seq.A = 9709u;
                                    seq.lq = 2;
                                    return seq;
                                }
                                break;
                            case OperandKind.O:
                                seq.A = 33u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.o:
                                seq.A = 42u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                        }
                        break;
                    // Kinds j and K take their immediate or address after a two-byte base, so both
                    // of their forms are four bytes long.
                    case OperandKind.j:
                        switch (parm.a) {
                            case OperandKind.O:
                                seq.A = 8669u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.o:
                                seq.A = 10973u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.K:
                        switch (parm.a) {
                            case OperandKind.O:
                                seq.A = 8701u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.o:
                                seq.A = 11005u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    // Kinds k and L as the first operand accept only kind a as the second, as a
                    // single byte.
                    case OperandKind.k:
                        if (parm.a == OperandKind.a) {
                            seq.A = 2u;
                            seq.lq = 1;
                            return seq;
                        }
                        break;
                    case OperandKind.L:
                        if (parm.a == OperandKind.a) {
                            seq.A = 18u;
                            seq.lq = 1;
                            return seq;
                        }
                        break;
                    // First kind l accepts the seven register kinds a, B, b, C, c, D and d as
                    // single-byte codes, or an immediate byte taken from lp.
                    case OperandKind.l:
                        switch (parm.a) {
                            case OperandKind.a:
                                seq.A = 119u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.B:
                                seq.A = 112u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.b:
                                seq.A = 113u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.C:
                                seq.A = 114u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.c:
                                seq.A = 115u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.D:
                                seq.A = 116u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.d:
                                seq.A = 117u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.O:
                                seq.A = 54u | (parm.lp & 255u) << 8;
                                seq.lq = 2;
                                return seq;
                        }
                        break;
                    case OperandKind.M:
                        switch (parm.a) {
                            case OperandKind.a:
                                // For first kinds M and m the displacement belongs to the first
                                // operand, so lo is used here instead of lp.
                                seq.A = 30685u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.B:
                                seq.A = 28893u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.b:
                                seq.A = 29149u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.C:
                                seq.A = 29405u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.c:
                                seq.A = 29661u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.D:
                                seq.A = 29917u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.d:
                                seq.A = 30173u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                // Both operands carry values here: displacement lo goes into byte
                                // 2 and immediate lp into byte 3, so displacement 2 and value 0x80
                                // with base 14045 (0x36DD) give 0x800236DD.
                                seq.A = 14045u | (parm.lo & 255u) << 16 | (parm.lp & 255u) << 24;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    case OperandKind.m:
                        switch (parm.a) {
                            case OperandKind.a:
                                seq.A = 30717u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.B:
                                seq.A = 28925u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.b:
                                seq.A = 29181u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.C:
                                seq.A = 29437u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.c:
                                seq.A = 29693u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.D:
                                seq.A = 29949u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.d:
                                seq.A = 30205u | (parm.lo & 255u) << 16;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.O:
                                seq.A = 14077u | (parm.lo & 255u) << 16 | (parm.lp & 255u) << 24;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    // First kind N accepts three register kinds with fixed codes, a 16-bit
                    // immediate in three bytes, or a bracketed address in four.
                    case OperandKind.N:
                        switch (parm.a) {
                            case OperandKind.J:
                                seq.A = 249u;
                                seq.lq = 1;
                                return seq;
                            case OperandKind.j:
                                seq.A = 63965u;
                                seq.lq = 2;
                                return seq;
                            case OperandKind.K:
                                seq.A = 63997u;
                                seq.lq = 2;
                                return seq;
                            case OperandKind.O:
                                seq.A = 49u | (parm.lp & 255u) << 8 | (parm.lp & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.o:
                                seq.A = 31725u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                    // With an address as the first operand, the address is the first operand's
                    // value lo. It is packed low byte first after a one- or two-byte base, the
                    // same way as the address loads above.
                    case OperandKind.o:
                        switch (parm.a) {
                            case OperandKind.a:
                                seq.A = 50u | (parm.lo & 255u) << 8 | (parm.lo & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.I:
                                seq.A = 17389u | (parm.lo & 255u) << 16 | (parm.lo & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.i:
                                seq.A = 21485u | (parm.lo & 255u) << 16 | (parm.lo & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.J:
                                seq.A = 34u | (parm.lo & 255u) << 8 | (parm.lo & 65280u) << 8;
                                seq.lq = 3;
                                return seq;
                            case OperandKind.N:
                                seq.A = 29677u | (parm.lo & 255u) << 16 | (parm.lo & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.j:
                                seq.A = 8925u | (parm.lo & 255u) << 16 | (parm.lo & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                            case OperandKind.K:
                                seq.A = 8957u | (parm.lo & 255u) << 16 | (parm.lo & 65280u) << 16;
                                seq.lq = 4;
                                return seq;
                        }
                        break;
                }
            }
            // Reached by a zero table entry, an unmatched switch case or an unlisted first kind; A
            // is reset to 0 so no partial code is returned.
            Logger.Print(new object[] { StringStore.StringTable.GetString569() });
            seq.A = 0u;
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Accepts exactly five ordered operand-kind pairs, each with a fixed one- or two-byte code
        /// and no operand values. Swapping the two operands of any pair does not match and logs an
        /// error.
        /// </summary>
        private N EncodeExchange() {
            N seq = new N();
            seq.A = 0u;
            seq.lq = 0;
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            if (parm.A == OperandKind.h && parm.a == OperandKind.h) {
                seq.A = 8u;
                seq.lq = 1;
            } else if (parm.A == OperandKind.i && parm.a == OperandKind.J) {
                seq.A = 235u;
                seq.lq = 1;
            } else if (parm.A == OperandKind.n && parm.a == OperandKind.J) {
                seq.A = 227u;
                seq.lq = 1;
            } else if (parm.A == OperandKind.n && parm.a == OperandKind.j) {
                seq.A = 58333u;
                seq.lq = 2;
            } else if (parm.A == OperandKind.n && parm.a == OperandKind.K) {
                seq.A = 58365u;
                seq.lq = 2;
            } else {
                Logger.Print(new object[] { StringStore.StringTable.GetString570() });
                seq.lq = -1;
            }
            return seq;
        }

        /// <summary>
        /// Encodes a relative branch to a single immediate target. The offset is the target minus
        /// EngineState.Limit + 2, the address just past this two-byte instruction, and the target
        /// has already been cut to 16 bits by ParseOperand.
        /// </summary>
        private N EncodeDjnz() {
            N seq = new N();
            seq.A = 0u;
            int start = EngineState.Context.LineNumber;
            seq.lq = 0;
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            if (parm.A == OperandKind.O) {
                // Example: with Limit 0x8000 (32768), target 0x8010 (32784) gives 32784 - 32770 =
                // 14, and target 0x7FF0 gives -18.
                int offset = parm.lo - (EngineState.Limit + 2);
                // The -128..127 range is enforced only when EngineState.Phase is 2; with any other
                // Phase an out-of-range offset is truncated to eight bits below.
                if (offset < -128 || offset > 127) {
                    if (EngineState.Phase == 2) {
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
                seq.A = (uint)(16 | (offset & 255) << 8);
                seq.lq = 2;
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
        /// is turned into an offset from EngineState.Limit + 2, as in EncodeDjnz.
        /// </summary>
        private N EncodeJr() {
            bool conditional = false;
            N seq = new N();
            seq.A = 0u;
            seq.lq = -1;
            int start = EngineState.Context.LineNumber;
            // Four tokens act as conditions, with bases 56, 48, 40 and 32. For any other token,
            // Context.UngetToken() is called and the unconditional base 24 is used.
            TokenKind token = EngineState.Context.NextToken();
            switch (token) {
                case TokenKind.du:
                    seq.A = 56u;
                    conditional = true;
                    break;
                case TokenKind.Ea:
                    seq.A = 48u;
                    conditional = true;
                    break;
                case TokenKind.EB:
                    seq.A = 40u;
                    conditional = true;
                    break;
                case TokenKind.EA:
                    seq.A = 32u;
                    conditional = true;
                    break;
                default:
                    EngineState.Context.UngetToken();
                    seq.A = 24u;
                    break;
            }
            // A condition with no comma after it is an error; lq is still -1 here, so nothing is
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
            if (token == TokenKind.d || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                int offset = (int)(EngineState.Context.Evaluate(false) - (EngineState.Limit + 2));
                // As in EncodeDjnz, the range check applies only when EngineState.Phase is 2.
                // Example: Limit 100 and target 90 give 90 - 102 = -12, stored as 244 in byte 1.
                if (EngineState.Phase == 2) {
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
                seq.A |= (uint)((offset & 255) << 8);
                seq.lq = 2;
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
        /// the first kind. Zero entries are either the displacement kinds M and m, built from lo,
        /// or errors.
        /// </summary>
        private N EncodeInc() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.A = 0u;
            seq.lq = -1;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString576() });
                seq.A = 0u;
                seq.lq = -1;
                return seq;
            }
            // Example: first kind 1 reads incOpcodes[1] = 4, one byte; kind 9 reads 11485
            // (0x2CDD), whose nonzero high byte makes it two bytes.
            if (parm.A == OperandKind.p) return seq;
            uint code = incOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        // 13533 is 0x34DD, and the displacement from lo fills byte 2, so
                        // displacement 0xFE gives 0xFE34DD.
                        seq.A = 13533u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        break;
                    case OperandKind.m:
                        seq.A = 13565u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        break;
                    default:
                        Logger.Print(new object[] { StringStore.StringTable.GetString577() });
                        seq.lq = -1;
                        break;
                }
                return seq;
            }
            // The cast to ushort keeps the two low bytes; no entry in incOpcodes is longer than
            // two bytes.
            seq.A = (ushort)code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Follows the same steps as EncodeInc, using decOpcodes and the displacement bases 13789
        /// and 13821, with the same rules for a second operand, zero entries and one- versus
        /// two-byte codes.
        /// </summary>
        private N EncodeDec() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString578() });
                seq.lq = -1;
                return seq;
            }
            if (parm.A == OperandKind.p) return seq;
            uint code = decOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 13789u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        break;
                    case OperandKind.m:
                        seq.A = 13821u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        break;
                    default:
                        Logger.Print(new object[] { StringStore.StringTable.GetString579() });
                        seq.lq = -1;
                        break;
                }
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Tries the operand shapes in order: a lone immediate, then the extended pairs allowed
        /// when EngineState.Sequence is nonzero, then a 29 by 29 table indexed by both kinds, and
        /// finally a displacement or immediate second operand after a first operand of kind a.
        /// </summary>
        private N EncodeAdd() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            // A lone immediate uses the first operand's value lo as the byte after 198 (0xC6), so
            // 5 gives 0x05C6.
            if (parm.A == OperandKind.O && parm.a == OperandKind.A) {
                seq.A = 198u | (parm.lo & 255u) << 8;
                seq.lq = 2;
                return seq;
            }
            // These six pairs exist only when EngineState.Sequence is nonzero; with Sequence 0
            // they continue to the table lookup.
            if (EngineState.Sequence != 0) {
                if (parm.A == OperandKind.J && parm.a == OperandKind.a) {
                    seq.A = 12781u;
                    seq.lq = 2;
                    return seq;
                }
                if (parm.A == OperandKind.i && parm.a == OperandKind.a) {
                    seq.A = 13037u;
                    seq.lq = 2;
                    return seq;
                }
                if (parm.A == OperandKind.I && parm.a == OperandKind.a) {
                    seq.A = 13293u;
                    seq.lq = 2;
                    return seq;
                }
                if (parm.A == OperandKind.J && parm.a == OperandKind.O) {
                    // A 16-bit immediate from the second operand follows the two-byte base, low
                    // byte first: value 0x0100 with 13549 (0x34ED) gives 0x010034ED.
                    seq.A = 13549u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                    seq.lq = 4;
                    return seq;
                }
                if (parm.A == OperandKind.i && parm.a == OperandKind.O) {
                    seq.A = 13805u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                    seq.lq = 4;
                    return seq;
                }
                if (parm.A == OperandKind.I && parm.a == OperandKind.O) {
                    seq.A = 14061u | (parm.lp & 255u) << 16 | (parm.lp & 65280u) << 16;
                    seq.lq = 4;
                    return seq;
                }
            }
            // The table is skipped only for kind a with no second operand. Every other pair is
            // looked up at row first kind, column second kind.
            if (parm.A != OperandKind.a || parm.a != OperandKind.A) {
                // Index is first * 29 + second; for example, kinds 0 and 22 give index 22, which
                // holds 134, a one-byte code.
                uint code = addOpcodes[(int)parm.A * 29 + (int)parm.a];
                if (code != 0u) {
                    seq.A = code;
                    seq.lq = 1;
                    if ((code & 65280u) != 0u) {
                        seq.lq = 2;
                    }
                    return seq;
                }
                // If the table entry is zero and the first kind is a, the displacement and
                // immediate forms take their value from the second operand's lp.
                if (parm.A == OperandKind.a) {
                    switch (parm.a) {
                        case OperandKind.M:
                            seq.A = 34525u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        case OperandKind.m:
                            seq.A = 34557u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        case OperandKind.O:
                            seq.A = 198u | (parm.lp & 255u) << 8;
                            seq.lq = 2;
                            return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString580() });
            seq.A = 0u;
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Same order of attempts as EncodeAdd without the Sequence-gated pairs: a lone immediate,
        /// then adcOpcodes at first * 29 + second, then displacement or immediate second operands
        /// after a first operand of kind a.
        /// </summary>
        private N EncodeAdc() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            if (parm.A == OperandKind.O && parm.a == OperandKind.A) {
                seq.A = 206u | (parm.lo & 255u) << 8;
                seq.lq = 2;
                return seq;
            }
            if (parm.A != OperandKind.a || parm.a != OperandKind.A) {
                uint code = adcOpcodes[(int)parm.A * 29 + (int)parm.a];
                if (code != 0u) {
                    seq.A = code;
                    seq.lq = 1;
                    if ((code & 65280u) != 0u) {
                        seq.lq = 2;
                    }
                    return seq;
                }
                if (parm.A == OperandKind.a) {
                    switch (parm.a) {
                        case OperandKind.M:
                            seq.A = 36573u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        case OperandKind.m:
                            seq.A = 36605u | (parm.lp & 255u) << 16;
                            seq.lq = 3;
                            return seq;
                        case OperandKind.O:
                            seq.A = 206u | (parm.lp & 255u) << 8;
                            seq.lq = 2;
                            return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString581() });
            seq.lq = -1;
            seq.A = 0u;
            return seq;
        }

        /// <summary>
        /// One-operand form only. A second operand is rejected first, and then the code comes from
        /// an immediate, the subOpcodes entry for the first kind, or a displacement form.
        /// </summary>
        private N EncodeSub() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString582() });
                seq.lq = -1;
                return seq;
            }
            // parm.a is already known to be OperandKind.A here, so only the first kind is tested;
            // immediate 0x20 gives 0x20D6.
            if (parm.A == OperandKind.O && parm.a == OperandKind.A) {
                seq.A = 214u | (parm.lo & 255u) << 8;
                seq.lq = 2;
                return seq;
            }
            if (parm.A == OperandKind.p) return seq;
            uint code = subOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 38621u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 38653u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString583() });
                seq.lq = -1;
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Accepts three shapes: a lone immediate; a first operand of kind a followed by a
        /// register, displacement or immediate; and a first operand of kind J followed by one of
        /// four kinds with fixed two-byte codes. sbcOpcodes is indexed by the second kind, unlike
        /// the single-operand tables.
        /// </summary>
        private N EncodeSbc() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.A = 0u;
            seq.lq = -1;
            if (parm.A == OperandKind.O && parm.a == OperandKind.A) {
                seq.A = 222u | (parm.lo & 255u) << 8;
                seq.lq = 2;
                return seq;
            }
            // parm.a must not be the empty marker, so kind a on its own does not enter this branch
            // and ends at the error.
            if (parm.A == OperandKind.a && parm.a != OperandKind.A) {
                if (parm.a == OperandKind.p) return seq;
                uint code = sbcOpcodes[(int)parm.a];
                if (code != 0u) {
                    seq.A = code;
                    seq.lq = 1;
                    if ((code & 65280u) != 0u) {
                        seq.lq = 2;
                    }
                    return seq;
                }
                switch (parm.a) {
                    case OperandKind.M:
                        seq.A = 40669u | (parm.lp & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 40701u | (parm.lp & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.O:
                        seq.A = 222u | (parm.lp & 255u) << 8;
                        seq.lq = 2;
                        return seq;
                }
            } else if (parm.A == OperandKind.J) {
                switch (parm.a) {
                    case OperandKind.I:
                        seq.A = 17133u;
                        seq.lq = 2;
                        return seq;
                    case OperandKind.i:
                        seq.A = 21229u;
                        seq.lq = 2;
                        return seq;
                    case OperandKind.J:
                        seq.A = 25325u;
                        seq.lq = 2;
                        return seq;
                    case OperandKind.N:
                        seq.A = 29421u;
                        seq.lq = 2;
                        return seq;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString584() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// andOpcodes is indexed by the first kind after any second operand is rejected. On a zero
        /// entry, M and m take their displacement from lo, an immediate takes its low byte from lo,
        /// and anything else is an error.
        /// </summary>
        private N EncodeAnd() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString585() });
                seq.lq = -1;
                return seq;
            }
            if (parm.A == OperandKind.p) return seq;
            uint code = andOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 42717u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 42749u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.O:
                        seq.A = 230u | (parm.lo & 255u) << 8;
                        seq.lq = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString586() });
                seq.lq = -1;
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using xorOpcodes and its own bases; immediate 0x0F gives
        /// 0x0FEE.
        /// </summary>
        private N EncodeXor() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString587() });
                seq.lq = -1;
                return seq;
            }
            if (parm.A == OperandKind.p) return seq;
            uint code = xorOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 44765u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 44797u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.O:
                        seq.A = 238u | (parm.lo & 255u) << 8;
                        seq.lq = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString588() });
                seq.lq = -1;
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Same shape as EncodeAnd, using orOpcodes; immediate 1 gives 0x01F6.
        /// </summary>
        private N EncodeOr() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.a != OperandKind.A) {
                Logger.Print(new object[] { StringStore.StringTable.GetString589() });
                seq.lq = -1;
                return seq;
            }
            if (parm.A == OperandKind.p) return seq;
            uint code = orOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 46813u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 46845u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.O:
                        seq.A = 246u | (parm.lo & 255u) << 8;
                        seq.lq = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString590() });
                seq.lq = -1;
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Like EncodeAnd, but with no check on the second operand: whatever ParseOperandPair
        /// placed in a is ignored, and only the first kind selects the code.
        /// </summary>
        private N EncodeCp() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.A == OperandKind.p) return seq;
            uint code = cpOpcodes[(int)parm.A];
            if (code == 0u) {
                switch (parm.A) {
                    case OperandKind.M:
                        seq.A = 48861u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.m:
                        seq.A = 48893u | (parm.lo & 255u) << 16;
                        seq.lq = 3;
                        return seq;
                    case OperandKind.O:
                        seq.A = 254u | (parm.lo & 255u) << 8;
                        seq.lq = 2;
                        return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString591() });
                seq.lq = -1;
                return seq;
            }
            seq.A = code;
            seq.lq = 1;
            if ((code & 65280u) != 0u) {
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Looks up pushOpcodes by the first kind. A zero entry is valid only for an immediate,
        /// which gives a four-byte code; any other zero entry logs an error and leaves lq at -1.
        /// </summary>
        private N EncodePush() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.A == OperandKind.p) return seq;
            uint code = pushOpcodes[(int)parm.A];
            if (code == 0u) {
                if (parm.A == OperandKind.O) {
                    // This immediate is packed high byte first: 0x1234 with base 35565 (0x8AED)
                    // gives 0x34128AED, emitted as 0xED, 0x8A, 0x12, 0x34. That is the reverse of
                    // the order used for the other 16-bit operands in this file.
                    seq.A = 35565u | (parm.lo & 255u) << 24 | (parm.lo & 65280u) << 8;
                    seq.lq = 4;
                    return seq;
                }
                Logger.Print(new object[] { StringStore.StringTable.GetString592() });
            } else {
                seq.A = code;
                seq.lq = 1;
                if ((code & 65280u) != 0u) {
                    seq.lq = 2;
                }
            }
            return seq;
        }

        /// <summary>
        /// Table lookup only: popOpcodes by first kind, one or two bytes depending on the high
        /// byte, and an error for a zero entry.
        /// </summary>
        private N EncodePop() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.A == OperandKind.p) return seq;
            uint code = popOpcodes[(int)parm.A];
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString593() });
            } else {
                seq.A = code;
                seq.lq = 1;
                if ((code & 65280u) != 0u) {
                    seq.lq = 2;
                }
            }
            return seq;
        }

        /// <summary>
        /// Encodes a return that is either unconditional or guarded by one of eight condition
        /// tokens. If LineNumber changes across the Context.NextToken() call, Context.UngetToken() is called and the single
        /// byte 201 is returned without examining the token.
        /// </summary>
        private N EncodeRet() {
            N seq = new N();
            seq.lq = -1;
            seq.A = 0u;
            int start = EngineState.Context.LineNumber;
            TokenKind token = EngineState.Context.NextToken();
            if (EngineState.Context.LineNumber != start) {
                EngineState.Context.UngetToken();
                seq.A = 201u;
                seq.lq = 1;
                return seq;
            }
            // Each condition token maps to one of the eight single-byte codes from 192 to 248 in
            // steps of 8.
            switch (token) {
                case TokenKind.EA:
                    seq.A = 192u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.EB:
                    seq.A = 200u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Ea:
                    seq.A = 208u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.du:
                    seq.A = 216u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Eb:
                    seq.A = 232u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.EC:
                    seq.A = 224u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Ec:
                    seq.A = 240u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.ED:
                    seq.A = 248u;
                    seq.lq = 1;
                    return seq;
            }
            // An unrecognised token with LineNumber unchanged calls Context.UngetToken() and logs an error.
            EngineState.Context.UngetToken();
            Logger.Print(new object[] { StringStore.StringTable.GetString594() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Three shapes: an absolute target, a bracketed indirect target, and a condition, comma
        /// and target. A d or Identifier token starts the absolute form; otherwise a true Context.Accept(',')
        /// selects the conditional form and a false one the bracketed form.
        /// </summary>
        private N EncodeJp() {
            N seq = new N();
            seq.lq = -1;
            seq.A = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.d || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                // Only the low 16 bits of the long are used: address 0x1234 gives 195 | 0x3400 |
                // 0x120000 = 0x1234C3, emitted as 0xC3, 0x34, 0x12.
                seq.A = 195u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                seq.lq = 3;
                return seq;
            }
            if (!EngineState.Context.Accept(',')) {
                // Bracketed form: after token K, the inner token must be followed by a true
                // Context.Accept(')'), and it picks a one- or two-byte code that carries no operand
                // value.
                if (token == TokenKind.K) {
                    TokenKind target = EngineState.Context.NextToken();
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.@do:
                                seq.A = 233u;
                                seq.lq = 1;
                                return seq;
                            case TokenKind.dP:
                                seq.A = 59869u;
                                seq.lq = 2;
                                // A second Context.Accept(')') call follows the two-byte forms; its
                                // result is ignored, so the code is returned either way.
                                EngineState.Context.Accept(')');
                                return seq;
                            case TokenKind.dp:
                                seq.A = 59901u;
                                seq.lq = 2;
                                EngineState.Context.Accept(')');
                                return seq;
                            case TokenKind.du:
                                seq.A = 39149u;
                                seq.lq = 2;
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
                    case TokenKind.EA:
                        seq.A = 194u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.EB:
                        seq.A = 202u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Ea:
                        seq.A = 210u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.du:
                        seq.A = 218u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Eb:
                        seq.A = 234u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.EC:
                        seq.A = 226u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Ec:
                        seq.A = 242u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.ED:
                        seq.A = 250u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    default:
                        // An unknown condition calls Context.UngetToken() and falls through to the error.
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString595() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Parses like the absolute and conditional forms of EncodeJp, with base 205 for the plain
        /// form and 196 to 252 for the conditions. There is no bracketed form, so everything else
        /// is an error.
        /// </summary>
        private N EncodeCall() {
            N seq = new N();
            seq.lq = -1;
            seq.A = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.d || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long address = EngineState.Context.Evaluate(false);
                seq.A = 205u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                seq.lq = 3;
                return seq;
            }
            if (EngineState.Context.Accept(',')) {
                long address = EngineState.Context.Evaluate(false);
                switch (token) {
                    case TokenKind.EA:
                        seq.A = 196u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.EB:
                        seq.A = 204u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Ea:
                        seq.A = 212u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.du:
                        seq.A = 220u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Eb:
                        seq.A = 236u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.EC:
                        seq.A = 228u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.Ec:
                        seq.A = 244u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    case TokenKind.ED:
                        seq.A = 252u | (uint)((address & 255L) << 8) | (uint)((address & 65280L) << 8);
                        seq.lq = 3;
                        return seq;
                    default:
                        EngineState.Context.UngetToken();
                        break;
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString596() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Accepts only one of the eight multiples of 8 from 0 to 56; the one-byte code is 199 plus
        /// the value, so 24 gives 223.
        /// </summary>
        private N EncodeRst() {
            N seq = new N();
            // lq starts at 1 so the matching cases only need to set A; the failure path resets it
            // to -1.
            seq.lq = 1;
            seq.A = 0u;
            TokenKind token = EngineState.Context.NextToken();
            if (token == TokenKind.d || token == TokenKind.Identifier) {
                EngineState.Context.UngetToken();
                long vector = EngineState.Context.Evaluate(false);
                switch (vector) {
                    case 0L:
                        seq.A = 199u;
                        return seq;
                    case 8L:
                        seq.A = 207u;
                        return seq;
                    case 16L:
                        seq.A = 215u;
                        return seq;
                    case 24L:
                        seq.A = 223u;
                        return seq;
                    case 32L:
                        seq.A = 231u;
                        return seq;
                    case 40L:
                        seq.A = 239u;
                        return seq;
                    case 48L:
                        seq.A = 247u;
                        return seq;
                    case 56L:
                        seq.A = 255u;
                        return seq;
                }
            } else {
                // A token that does not start an expression calls Context.UngetToken() and reports the same
                // error as an unlisted value.
                EngineState.Context.UngetToken();
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString597() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Requires a true Context.Accept('(') first. Inside the bracket, a du token leads to the
        /// register-source forms, and anything else is treated as a port expression for the
        /// two-byte immediate-port form.
        /// </summary>
        private N EncodeOut() {
            N seq = new N();
            seq.lq = -1;
            seq.A = 0u;
            if (EngineState.Context.Accept('(')) {
                TokenKind token = EngineState.Context.NextToken();
                if (token == TokenKind.du) {
                    // After ')' and ',' succeed, the source register token picks one fixed
                    // two-byte code; no operand value is encoded.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',')) {
                        token = EngineState.Context.NextToken();
                        switch (token) {
                            case TokenKind.aF:
                                seq.A = 31213u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dU:
                                seq.A = 16877u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.du:
                                seq.A = 18925u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dV:
                                seq.A = 20973u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dv:
                                seq.A = 23021u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dW:
                                seq.A = 25069u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dw:
                                seq.A = 27117u;
                                seq.lq = 2;
                                return seq;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    long port = EngineState.Context.Evaluate(false);
                    // Ports outside 0..255 log their own error and return with lq -1 before the
                    // closing bracket is checked.
                    if (port < 0L || port > 255L) {
                        Logger.Print(new object[] { StringStore.StringTable.GetString598() });
                        return seq;
                    }
                    // The source after the comma must be the aF token; port 0xFE gives 211 |
                    // 0xFE00 = 0xFED3.
                    if (EngineState.Context.Accept(')') && EngineState.Context.Accept(',') && EngineState.Context.NextToken() == TokenKind.aF) {
                        seq.A = 211u | (uint)(port << 8);
                        seq.lq = 2;
                        return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString599() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// Takes the destination TokenKind first, then requires ',' and '('. A du token inside the
        /// bracket selects a two-byte code by destination; otherwise, for A only, a port expression
        /// closed by ')' produces 219 followed by the port byte.
        /// </summary>
        private N EncodeIn() {
            N seq = new N();
            seq.lq = -1;
            seq.A = 0u;
            TokenKind target = EngineState.Context.NextToken();
            if (EngineState.Context.Accept(',') && EngineState.Context.Accept('(')) {
                if (EngineState.Context.NextToken() == TokenKind.du) {
                    if (EngineState.Context.Accept(')')) {
                        switch (target) {
                            case TokenKind.aF:
                                seq.A = 30957u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dU:
                                seq.A = 16621u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.du:
                                seq.A = 18669u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dV:
                                seq.A = 20717u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dv:
                                seq.A = 22765u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dW:
                                seq.A = 24813u;
                                seq.lq = 2;
                                return seq;
                            case TokenKind.dw:
                                seq.A = 26861u;
                                seq.lq = 2;
                                return seq;
                        }
                    }
                } else {
                    EngineState.Context.UngetToken();
                    // The port is not range-checked here. port << 8 is cast to uint and only two
                    // bytes are emitted, so only the port's low eight bits reach the output; for
                    // example, 0x1FE emits 0xDB, 0xFE.
                    long port = EngineState.Context.Evaluate(false);
                    if (EngineState.Context.Accept(')') && target == TokenKind.aF) {
                        seq.A = 219u | (uint)(port << 8);
                        seq.lq = 2;
                        return seq;
                    }
                }
            }
            Logger.Print(new object[] { StringStore.StringTable.GetString600() });
            seq.lq = -1;
            return seq;
        }

        /// <summary>
        /// The single operand must be an immediate of 0, 1 or 2, each with its own two-byte code.
        /// Anything else, including an operand that failed to parse, logs an error and returns lq
        /// -1.
        /// </summary>
        private N EncodeInterruptMode() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.A == OperandKind.O) {
                switch (parm.lo) {
                    case 0:
                        seq.A = 18157u;
                        seq.lq = 2;
                        return seq;
                    case 1:
                        seq.A = 22253u;
                        seq.lq = 2;
                        return seq;
                    case 2:
                        seq.A = 24301u;
                        seq.lq = 2;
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
        /// zero, ready for the displacement from lo.
        /// </summary>
        private N EncodeCbOperation(uint[] opcodes) {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            if (parm.A == OperandKind.p) return seq;
            uint code = opcodes[(int)parm.A];
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString602() });
                return seq;
            }
            // lq is set to 2 for all other entries, e.g. 1995 (0x07CB) emits 0xCB, 0x07; only the
            // top-byte test below can raise it to 4.
            seq.lq = 2;
            seq.A = code;
            // Example: rlcOpcodes[23] is 100715485, i.e. 0x0600CBDD; displacement 4 gives
            // 0x0604CBDD, emitted as 0xDD, 0xCB, 0x04, 0x06.
            if ((code & 4278190080u) != 0u) {
                seq.A = code | (parm.lo & 255u) << 16;
                seq.lq = 4;
            }
            return seq;
        }

        /// <summary>
        /// Shared by the three bit-number statements. The first operand's value lo is the bit
        /// number and selects a 29-entry row; the second operand's kind selects the column, and its
        /// value lp supplies any displacement.
        /// </summary>
        private N EncodeBitOperation(uint[] opcodes) {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = -1;
            seq.A = 0u;
            // Bit numbers above 7 give code 0 and the error, as do a missing or failed second operand
            // and negative values, which the
            // ushort cast in ParseOperand turns into large ones. Example: bit 3 with kind 22 reads
            // index 3 * 29 + 22 = 109 of the bit table, 24267 (0x5ECB), emitted as 0xCB, 0x5E.
            uint code = parm.lo <= 7 && parm.a > OperandKind.A && parm.a < OperandKind.p ? opcodes[parm.lo * 29 + (int)parm.a] : 0u;
            if (code == 0u) {
                Logger.Print(new object[] { StringStore.StringTable.GetString602() });
                return seq;
            }
            seq.lq = 2;
            seq.A = code;
            if ((code & 4278190080u) != 0u) {
                seq.A = code | (parm.lp & 255u) << 16;
                seq.lq = 4;
            }
            return seq;
        }

        /// <summary>
        /// Reached only when EngineState.Sign is nonzero. The first operand must be an immediate
        /// register number. The second is either kind a, giving a three-byte form, or an immediate,
        /// giving a four-byte form with the register byte followed by the value byte.
        /// </summary>
        private N EncodeNextReg() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = 3;
            seq.A = 0u;
            if (parm.A != OperandKind.O || (parm.a != OperandKind.a && parm.a != OperandKind.O)) {
                Logger.Print(new object[] { StringStore.StringTable.GetString603() });
                seq.A = 37357u;
                seq.lq = 3;
                return seq;
            }
            if (parm.a == OperandKind.a) {
                // 37613 is 0x92ED, so register 7 gives 0x0792ED, emitted as 0xED, 0x92, 0x07.
                seq.A = 37613u | (parm.lo & 255u) << 16;
                seq.lq = 3;
                return seq;
            }
            // Register numbers or values above 255 are rejected only when EngineState.Phase is 2;
            // otherwise each is cut to its low byte.
            if (EngineState.Phase == 2) {
                if (parm.lo > 255 || parm.lp > 255) {
                    Logger.Print(new object[] { StringStore.StringTable.GetString604() });
                    return seq;
                }
            }
            // Register 0x15 and value 0x80 with base 37357 (0x91ED) give 0x801591ED, emitted as
            // 0xED, 0x91, 0x15, 0x80.
            seq.A = 37357u | (parm.lo & 255u) << 16 | (parm.lp & 255u) << 24;
            seq.lq = 4;
            return seq;
        }

        /// <summary>
        /// Accepts only a first operand of kind a and returns the fixed two-byte code 9453; the
        /// second operand is not checked.
        /// </summary>
        private N EncodeMirror() {
            m parm = this.ParseOperandPair();
            N seq = new N();
            seq.lq = 2;
            if (parm.A != OperandKind.a) {
                Logger.Print(new object[] { StringStore.StringTable.GetString605() });
                seq.A = 0u;
                return seq;
            }
            seq.A = 9453u;
            seq.lq = 2;
            return seq;
        }

        /// <summary>
        /// Takes an immediate whose low byte follows the two-byte base 10221 (0x27ED), so value
        /// 0x0F gives 0x0F27ED.
        /// </summary>
        private N EncodeTest() {
            N seq = new N();
            m parm = this.ParseOperandPair();
            seq.lq = 2;
            if (parm.A != OperandKind.O) {
                Logger.Print(new object[] { StringStore.StringTable.GetString606() });
                seq.A = 0u;
                seq.lq = 3;
                return seq;
            }
            seq.A = 10221u | (parm.lo & 255u) << 16;
            seq.lq = 3;
            return seq;
        }

        /// <summary>
        /// The caller places the statement's two-byte code in seq.A before calling. This method
        /// only checks that the operands are kinds i then B, clears A if they are not, and always
        /// sets lq to 2.
        /// </summary>
        private N EncodeBarrelShift(N seq) {
            seq.lq = 2;
            m parm = this.ParseOperandPair();
            if (parm.A != OperandKind.i || parm.a != OperandKind.B) {
                Logger.Print(new object[] { StringStore.StringTable.GetString607() });
                seq.A = 0u;
                seq.lq = 2;
            }
            return seq;
        }

        /// <summary>
        /// Dispatches on the statement token. Instructions with operands go to their encoders, and
        /// operand-free ones return a fixed code here. Cases inside if blocks exist only when
        /// EngineState.Sequence (or, for dG, EngineState.Sign) is nonzero; otherwise they break to
        /// the same error as an unlisted token.
        /// </summary>
        private N EncodeStatement(TokenKind token) {
            N seq = new N();
            // The defaults give lq 0, which Emit skips just as it skips a failure.
            seq.lq = 0;
            seq.A = 0u;
            switch (token) {
                case TokenKind.Bu:
                    // The Bu token encodes to a single zero byte.
                    seq.A = 0u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.cX:
                    return this.EncodeLoad();
                case TokenKind.BQ:
                    return this.EncodeInc();
                case TokenKind.BO:
                    return this.EncodeDec();
                case TokenKind.cY:
                    return this.EncodeExchange();
                case TokenKind.cz:
                    return this.EncodeDjnz();
                case TokenKind.Da:
                    return this.EncodeJr();
                case TokenKind.cy:
                    return this.EncodeAdd();
                case TokenKind.BE:
                    return this.EncodeAdc();
                case TokenKind.DE:
                    return this.EncodeSub();
                case TokenKind.Bz:
                    return this.EncodeSbc();
                case TokenKind.Be:
                    return this.EncodeAnd();
                case TokenKind.De:
                    return this.EncodeXor();
                case TokenKind.DF:
                    return this.EncodeOr();
                case TokenKind.Df:
                    return this.EncodeCp();
                case TokenKind.Dh:
                    return this.EncodeRet();
                case TokenKind.Dg:
                    return this.EncodePush();
                case TokenKind.DG:
                    return this.EncodePop();
                case TokenKind.DI:
                    return this.EncodeJp();
                case TokenKind.Di:
                    return this.EncodeCall();
                case TokenKind.DH:
                    return this.EncodeRst();
                case TokenKind.DJ:
                    return this.EncodeOut();
                case TokenKind.Dj:
                    return this.EncodeIn();
                case TokenKind.Dq:
                    // The shift and rotate tokens all use EncodeCbOperation and differ only in the
                    // table passed.
                    return this.EncodeCbOperation(rlcOpcodes);
                case TokenKind.DQ:
                    return this.EncodeCbOperation(rrcOpcodes);
                case TokenKind.Dp:
                    return this.EncodeCbOperation(rlOpcodes);
                case TokenKind.DP:
                    return this.EncodeCbOperation(rrOpcodes);
                case TokenKind.Dn:
                    return this.EncodeCbOperation(slaOpcodes);
                case TokenKind.DO:
                    return this.EncodeCbOperation(sllOpcodes);
                case TokenKind.DN:
                    return this.EncodeCbOperation(sraOpcodes);
                case TokenKind.Do:
                    return this.EncodeCbOperation(srlOpcodes);
                case TokenKind.BH:
                    // The three bit-number tokens share EncodeBitOperation and differ only in
                    // their eight-row tables.
                    return this.EncodeBitOperation(bitOpcodes);
                case TokenKind.DM:
                    return this.EncodeBitOperation(resOpcodes);
                case TokenKind.Set:
                    return this.EncodeBitOperation(setOpcodes);
                case TokenKind.DW:
                    return this.EncodeInterruptMode();
                case TokenKind.Dr:
                    // Fixed two-byte codes are stored low byte first: 43757 is 0xAAED, emitted as
                    // 0xED, 0xAA.
                    seq.A = 43757u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DS:
                    seq.A = 47853u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Ds:
                    seq.A = 41709u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DT:
                    seq.A = 45805u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dt:
                    seq.A = 39u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.cx:
                    seq.A = 7u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Dk:
                    seq.A = 251u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DL:
                    seq.A = 243u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DK:
                    seq.A = 217u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Dd:
                    seq.A = 118u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.cZ:
                    seq.A = 15u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DA:
                    seq.A = 23u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DB:
                    seq.A = 31u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DC:
                    seq.A = 47u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Dc:
                    seq.A = 55u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.DD:
                    seq.A = 63u;
                    seq.lq = 1;
                    return seq;
                case TokenKind.Du:
                    seq.A = 19949u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DU:
                    seq.A = 17901u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dv:
                    seq.A = 41965u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DV:
                    seq.A = 44013u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dw:
                    seq.A = 43501u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DX:
                    seq.A = 47597u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dx:
                    seq.A = 41453u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DY:
                    seq.A = 45549u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dz:
                    seq.A = 43245u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DZ:
                    seq.A = 47341u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.Dy:
                    seq.A = 41197u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.DR:
                    seq.A = 45293u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.dA:
                    seq.A = 17645u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.dd:
                    seq.A = 48109u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.dE:
                    seq.A = 46061u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.de:
                    seq.A = 28653u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.dF:
                    seq.A = 26605u;
                    seq.lq = 2;
                    return seq;
                case TokenKind.da:
                    if (EngineState.Sequence != 0) {
                        seq.A = 42221u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dB:
                    if (EngineState.Sequence != 0) {
                        seq.A = 46317u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.db:
                    if (EngineState.Sequence != 0) {
                        seq.A = 44269u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dC:
                    if (EngineState.Sequence != 0) {
                        seq.A = 48365u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dc:
                    if (EngineState.Sequence != 0) {
                        seq.A = 47085u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dg:
                    if (EngineState.Sequence != 0) {
                        seq.A = 12525u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dG:
                    if (EngineState.Sign != 0) {
                        return this.EncodeNextReg();
                    }
                    break;
                case TokenKind.dH:
                    if (EngineState.Sequence != 0) {
                        seq.A = 9197u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.df:
                    if (EngineState.Sequence != 0) {
                        seq.A = 37101u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dh:
                    if (EngineState.Sequence != 0) {
                        seq.A = 37869u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dI:
                    if (EngineState.Sequence != 0) {
                        seq.A = 38125u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.di:
                    if (EngineState.Sequence != 0) {
                        seq.A = 38381u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dJ:
                    if (EngineState.Sequence != 0) {
                        return this.EncodeMirror();
                    }
                    break;
                case TokenKind.dj:
                    if (EngineState.Sequence != 0) {
                        return this.EncodeTest();
                    }
                    break;
                case TokenKind.dD:
                    if (EngineState.Sequence != 0) {
                        seq.A = 42477u;
                        seq.lq = 2;
                        return seq;
                    }
                    break;
                case TokenKind.dk:
                    if (EngineState.Sequence != 0) {
                        // The code is stored before EncodeBarrelShift runs, so a passing operand
                        // check returns it unchanged.
                        seq.A = 10477u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.dL:
                    if (EngineState.Sequence != 0) {
                        seq.A = 10733u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.dl:
                    if (EngineState.Sequence != 0) {
                        seq.A = 10989u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.dM:
                    if (EngineState.Sequence != 0) {
                        seq.A = 11245u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
                case TokenKind.dm:
                    if (EngineState.Sequence != 0) {
                        seq.A = 11501u;
                        return this.EncodeBarrelShift(seq);
                    }
                    break;
            }
            // Unknown or disabled tokens log a message formatted with Context.TokenText, then Context.SkipToEndOfLine()
            // is called; seq still has lq 0.
            Logger.Print(new object[] { string.Format(StringStore.StringTable.GetString608(), EngineState.Context.TokenText) });
            EngineState.Context.SkipToEndOfLine();
            return seq;
        }

        /// <summary>
        /// Encodes the statement and writes its bytes through Driver.EmitByte, starting with the
        /// low byte of A. For each byte written, EngineState.Limit and EngineState.Line each go up
        /// by one, so a three-byte result advances both by 3. Returns the token it was given.
        /// </summary>
        public override TokenKind Emit(TokenKind token) {
            N seq = this.EncodeStatement(token);
            // Both a failure (-1) and an empty result (0) skip emission and leave the counters
            // unchanged.
            if (seq.lq <= 0) {
                return token;
            }
            uint code = seq.A;
            // Example: A = 0x1234C3 with lq 3 emits 0xC3, 0x34, 0x12; bytes of A beyond lq are
            // never written.
            for (int i = 0; i < seq.lq; i++) {
                Driver.EmitByte((int)code & 255);
                code >>= 8;
                EngineState.Limit++;
                EngineState.Line++;
            }
            return token;
        }

        /// <summary>
        /// Runs the same encoding, including operand parsing and error logging, but writes no
        /// bytes; EngineState.Limit and EngineState.Line are each increased by seq.lq in a single
        /// step, and left unchanged on a failure (-1), as in Emit.
        /// </summary>
        public override TokenKind Measure(TokenKind token) {
            N seq = this.EncodeStatement(token);
            if (seq.lq > 0) {
                EngineState.Limit += seq.lq;
                EngineState.Line += seq.lq;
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
