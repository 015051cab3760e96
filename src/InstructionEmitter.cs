namespace App
{
    /// <summary>
    /// What the pass loops feed each instruction token to: Measure in pass 1 moves Limit and Line
    /// by the statement's size, Emit in pass 2 stores its bytes.
    /// </summary>
    public abstract class InstructionEmitter
    {
        public abstract TokenKind Emit(TokenKind token);

        public abstract TokenKind Measure(TokenKind token);

        public abstract void Prepare();

        public abstract void Reset();
    }

    /// <summary>
    /// One parsed operand pair: kind A with value lo, kind a with value lp.
    /// </summary>
    public class m
    {
        public OperandKind A;
        public ushort lo;
        public OperandKind a;
        public ushort lp;
    }

    /// <summary>
    /// An encoded statement: up to four bytes in A, lowest first, and their count in lq.
    /// </summary>
    public class N
    {
        public uint A;
        public int lq;
    }
}
