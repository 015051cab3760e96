using System;

namespace App
{
    /// <summary>
    /// Every token the Tokenizer gives: punctuation, directives, device names, the Z80 and Z80N
    /// mnemonics, registers and conditions, and last the 6502 mnemonics that the Z80 set lacks.
    /// aj, az, am and aN may begin an expression operand, and dt gives OperandKind.Unused; the
    /// tokenizer makes none of them.
    /// </summary>
    public enum TokenKind
    {
        None, EndOfFile, Unsupported, Identifier, Number, StringLiteral, Comma, Colon, Assign,
        HashSign, LeftParen, RightParen, Plus, Minus, aj, Tilde, Exclamation, LessThan, GreaterThan,
        az, am, aN,

        Equ, Set, ReserveByte, ReserveWord, ReserveBlock, Macro, EndMacro, For, To, Step, Next,
        Print, Display, StructStart, StructEnd, Include, IncludeBinary, IncludeProgram, Command,
        Org, Disp, Align, Bank, Hex, Byte, Word, Space, IfDef, IfNotDef, If, Else, EndIf, Save,
        SaveSnapshot, SaveImage, SaveProgram, Device,

        DeviceActive, DeviceRank, DeviceTier, DeviceScale, DeviceSlot, DeviceWindow, DeviceQuota,
        DeviceSequence, DeviceSign, DeviceStride, DeviceCursor, DevicePending, DeviceLevel,
        DeviceAnchor, DeviceStep, DeviceNone,

        Nop, Ld, Inc, Dec, Ex, Djnz, Jr, Add, Adc, Sub, Sbc, And, Xor, Or, Cp, Ret, Push, Pop, Jp,
        Call, Rst, Out, In, Rlc, Rrc, Rl, Rr, Sla, Sll, Sra, Srl, Bit, Res, Im, Ind, Indr, Ini,
        Inir, Daa, Rlca, Ei, Di, Exx, Halt, Rrca, Rla, Rra, Cpl, Scf, Ccf, Reti, Retn, Outi, Outd,
        Cpd, Cpdr, Cpi, Cpir, Ldd, Lddr, Ldi, Ldir, Neg, Otdr, Otir, Rld, Rrd, Ldix, Ldirx, Lddx,
        Lddrx, Ldpirx, Ldws, Mul, NextReg, SwapNib, OutInb, PixelDn, PixelAd, SetAE, Mirror, Test,
        Bsla, Bsra, Bsrl, Bsrf, Brlc,

        RegisterA, RegisterB, RegisterC, RegisterD, RegisterE, RegisterH, RegisterL, RegisterR,
        RegisterI, RegisterIXL, RegisterIXH, RegisterIYL, RegisterIYH, RegisterAF, RegisterBC,
        RegisterDE, RegisterHL, RegisterIX, RegisterIY, RegisterSP, IndirectBC, IndirectDE,
        IndirectHL, IndirectSP, dt, ConditionNZ, ConditionZ, ConditionNC, ConditionPO, ConditionPE,
        ConditionP, ConditionM,

        RegisterX, RegisterY, Asl, Bcc, Bcs, Beq, Bmi, Bne, Bpl, Brk, Bvc, Bvs, Clc, Cld, Cli, Clv,
        Cmp, Cpx, Cpy, Dex, Dey, Eor, Inx, Iny, Jmp, Jsr, Lda, Ldx, Ldy, Lsr, Ora, Pha, Php, Pla,
        Plp, Rol, Ror, Rti, Rts, Sec, Sed, Sei, Sta, Stx, Sty, Tax, Tay, Tsx, Txa, Txs, Tya
    }

    /// <summary>
    /// Operand classes; the opcode tables are indexed by these values, so they must not move.
    /// None marks an absent operand, Error one that failed to parse, Address a bracketed (nn) and
    /// Unused the kind of token dt, which no encoder takes.
    /// </summary>
    public enum OperandKind
    {
        None = -1, A, B, C, D, E, H, L, R, I, IXL, IXH, IYL, IYH, Unused, AF, BC, DE, HL, IX, IY,
        IndirectBC, IndirectDE, IndirectHL, IndexedIX, IndexedIY, SP, IndirectSP, Immediate, Address,
        Error
    }

    /// <summary>
    /// Keyword sets: Standard is the Z80, Alternate and Combined add the Z80N names, Extended is
    /// the 6502. Each is one bit, so a keyword's cell holds the modes it belongs to; None is none.
    /// </summary>
    [Flags]
    public enum ScanMode { None = 0, Standard = 1, Extended = 2, Alternate = 4, Combined = 8 }

    public enum ConditionalKind { Defined, NotDefined, Expression }

    [Flags]
    public enum EntryKind
    {
        None = 0, Public = 1, Import = 2, Common = 4, Constant = 8, Variable = 16, Macro = 32,
        Field = 64, Address = 128, Referenced = 256, Loop = 512
    }

    public enum BankMode { Flat, Paged }
}
