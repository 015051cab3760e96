namespace App
{
    /// <summary>
    /// What the pass loops feed each instruction token to: Measure in pass 1 moves Address and
    /// MemoryOffset by the statement's size, Emit in pass 2 stores its bytes.
    /// </summary>
    public abstract class InstructionEmitter
    {
        public abstract TokenKind Emit(TokenKind token);

        public abstract TokenKind Measure(TokenKind token);

        public abstract void Prepare();

        public abstract void Reset();
    }

    /// <summary>
    /// One parsed operand pair: kind First with value FirstValue, kind Second with value
    /// SecondValue.
    /// </summary>
    public class OperandPair
    {
        public OperandKind First;
        public ushort FirstValue;
        public OperandKind Second;
        public ushort SecondValue;
    }

    /// <summary>
    /// An encoded statement: up to four bytes in Bytes, lowest first, and their count in Length.
    /// </summary>
    public class MachineCode
    {
        public uint Bytes;
        public int Length;
    }
}
