namespace App
{
    public class MapEmitter : InstructionEmitter
    {
        public override TokenKind Emit(TokenKind token) { return token; }
        public override TokenKind Measure(TokenKind token) { return token; }
        public override void Prepare() { }
        public override void Reset() { }
    }
}
