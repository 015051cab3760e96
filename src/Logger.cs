using System;
using System.IO;
using StringStore;

namespace App
{
    public static class Logger
    {
        /// <summary>
        /// Every item must be non-null, since GetType is called on each one.
        /// </summary>
        public static void Print(params object[] list)
        {
            string message = StringTable.GetString4();
            string file, line;

            // process message list
            for(int i = 0; i < list.Length; i++)
            {
                object item = list[i];
                if (item.GetType().ToString() == StringTable.GetString426())
                    message += item as string;
                else
                    message += item.ToString();
            }

            file = EngineState.Context.FileName;
            int position = EngineState.Context.IncludeDepth;
            // Only the file name is kept, without its directory part.
            if (EngineState.ShortNames)
                file = Path.GetFileName(file);
            // A position of 0 or more picks the longer format, which also reads the tops of
            // IncludeFiles and IncludeLines.
            if (position >= 0)
                line = String.Format(StringTable.GetString427(), file, EngineState.Context.LineNumber, message, EngineState.Context.IncludeFiles.Peek(), EngineState.Context.IncludeLines.Peek());
            else
                line = String.Format(StringTable.GetString428(), file, EngineState.Context.LineNumber, message);

            Console.WriteLine(line);
            // Each printed line raises ErrorCount by one, so ErrorCount counts lines printed since
            // the last Reset.
            EngineState.SetErrorCount(EngineState.GetErrorCount() + 1);
        }

        public static void Note(params object[] list)
        {
            string message = StringTable.GetString4();
            string file;

            // process message list
            for (int i = 0; i < list.Length; i++)
            {
                object item = list[i];
                if (item.GetType().ToString() == StringTable.GetString426())
                    message += item as string;
                else
                    message += item.ToString();
            }

            file = EngineState.Context.FileName; // filename
            Console.WriteLine(String.Format(StringTable.GetString429(), file, EngineState.Context.LineNumber, message));
            // Notes raise NoteCount rather than ErrorCount.
            EngineState.NoteCount++;
        }
    }
}
