using System;

namespace App
{
    /// <summary>
    /// Every token the Tokenizer gives. The short names are the ones the Z80 encoder's switches
    /// use (Bu NOP, cX LD, aF register A, EA condition NZ and so on, as the keyword table in
    /// Tokenizer spells them); the 6502 mnemonics that the Z80 set lacks come last.
    /// </summary>
    public enum TokenKind
    {
        None, EndOfFile, Unsupported, Identifier, d, StringLiteral, Comma, Colon, Assign, HashSign,
        K, k, l, L, aj, aK, ac, o, Y, az, am, aN,

        Equ, Set, ReserveByte, ReserveWord, ReserveBlock, Macro, EndMacro, For, To, Step, Next,
        Print, Display, StructStart, StructEnd, Include, IncludeBinary, IncludeProgram, Command,
        Org, Disp, Align, Bank, Hex, Byte, Word, Space, IfDef, IfNotDef, If, Else, EndIf, Save,
        SaveSnapshot, SaveImage, SaveProgram, Device,

        DeviceActive, DeviceRank, DeviceTier, DeviceScale, DeviceSlot, DeviceWindow, DeviceQuota,
        DeviceSequence, DeviceSign, DeviceStride, DeviceCursor, DevicePending, DeviceLevel,
        DeviceAnchor, DeviceStep, DeviceNone,

        Bu, cX, BQ, BO, cY, cz, Da, cy, BE, DE, Bz, Be, De, DF, Df, Dh, Dg, DG, DI, Di, DH, DJ, Dj,
        Dq, DQ, Dp, DP, Dn, DO, DN, Do, BH, DM, DW, Dr, DS, Ds, DT, Dt, cx, Dk, DL, DK, Dd, cZ, DA,
        DB, DC, Dc, DD, Du, DU, Dv, DV, Dw, DX, Dx, DY, Dz, DZ, Dy, DR, dA, dd, dE, de, dF,
        da, dB, db, dC, dc, dD, dg, dG, dH, df, dh, dI, di, dJ, dj, dk, dL, dl, dM, dm,

        aF, dU, du, dV, dv, dW, dw, dX, dx, dY, dy, dZ, dz, dN, dn, dO, @do, dP, dp, dQ, dq, dR, dr,
        dS, dt, EA, EB, Ea, EC, Eb, Ec, ED,

        RegisterX, RegisterY, Asl, Bcc, Bcs, Beq, Bmi, Bne, Bpl, Brk, Bvc, Bvs, Clc, Cld, Cli, Clv,
        Cmp, Cpx, Cpy, Dex, Dey, Eor, Inx, Iny, Jmp, Jsr, Lda, Ldx, Ldy, Lsr, Ora, Pha, Php, Pla,
        Plp, Rol, Ror, Rti, Rts, Sec, Sed, Sei, Sta, Stx, Sty, Tax, Tay, Tsx, Txa, Txs, Tya
    }

    /// <summary>
    /// Operand classes; the opcode tables are indexed by these values, so they must not move.
    /// A marks an absent operand and p one that failed to parse.
    /// </summary>
    public enum OperandKind
    {
        A = -1, a, B, b, C, c, D, d, E, e, F, f, G, g, H, h, I, i, J, j, K, k, L, l, M, m, N, n, O, o, p
    }

    /// <summary>
    /// Keyword sets: Standard is the Z80, Alternate and Combined add the Z80N names, Extended is
    /// the 6502. Each is one bit, as in Sentinel.
    /// </summary>
    public enum ScanMode { Standard = 1, Extended = 2, Alternate = 4, Combined = 8 }

    /// <summary>
    /// The scan modes a keyword belongs to, with the bits of ScanMode; A is none.
    /// </summary>
    [Flags]
    public enum Sentinel { A = 0, Standard = 1, Extended = 2, Alternate = 4, Combined = 8 }

    /// <summary>
    /// A keyword cell's Kind and Tag hold a TokenKind cast to Sigil; A is TokenKind.None, no word.
    /// </summary>
    public enum Sigil { A }

    public enum ConditionalKind { Defined, NotDefined, Expression }

    [Flags]
    public enum EntryKind
    {
        None = 0, Public = 1, Import = 2, Common = 4, Constant = 8, Variable = 16, Macro = 32,
        Field = 64, Address = 128, Referenced = 256, Loop = 512
    }

    public enum BankMode { Flat, Paged }
}
