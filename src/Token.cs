/*
 * Token records a piece of text with its file name, owner scan mode, timestamp and count of lines
 * processed.
 */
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
        public int LinesProcessed = 0;
        public long Timestamp;
        public ScanMode Owner = ScanMode.None;
        public string FileName = null;

        public Token()
        {

        }

        /// <summary>
        /// This constructor sets only those five values. Stream stays null, and Start, End, Line
        /// and Column stay zero.
        /// </summary>
        public Token(ScanMode owner, long timestamp, string fileName, int linesProcessed, string text)
        {
            Text = text;
            LinesProcessed = linesProcessed;
            Owner = owner;
            FileName = fileName;
            Timestamp = timestamp;
        }
    }
}
