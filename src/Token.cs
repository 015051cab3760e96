using System;
using StringStore;

namespace App
{
    public class Token
    {
        public string Text = null;
        public ByteBuffer Stream = null;
        public int Start = 0;
        public int End = 0;
        public int Line = 0;
        public int Column = 0;
        public int Index = 0;
        public long Timestamp;
        public Sentinel Owner = Sentinel.A;
        public string Label = null;

        /// <summary>
        /// Every field keeps its default value.
        /// </summary>
        public Token()
        {

        }

        /// <summary>
        /// Stream, Start, End, Line and Column are not set here and keep their defaults.
        /// </summary>
        public Token(Sentinel owner, long timestamp, string label, int index, string text)
        {
            Text = text;
            Index = index;
            Owner = owner;
            Label = label;
            Timestamp = timestamp;
        }
    }
}
