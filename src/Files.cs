using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using StringStore;

namespace App
{
    public static class FileCache
    {
        // Class variable to store last path split, for directory listing.

        public static string LastDirectory = StringTable.GetString4();
        public static string[] DirectoryFiles = null;

        public static List<Package>    LoadedFiles = null;
        public static Dictionary<string, Package> FilesByPath = null;

        public static void Initialize()
        {
            LoadedFiles = new List<Package>();
            FilesByPath = new Dictionary<string, Package>();
        }

        public static string ResolveFilePath(string path)
        {
            path = path.Replace(StringTable.GetString0(), StringTable.GetString1());

            // Use Directory of the Path, in case the filename itself is under different case
            // or is in a different Directory.

            string directory = Path.GetDirectoryName(path);

            // Add local current directory onto Path if only a relative path.

            directory = Path.Combine(Environment.CurrentDirectory, directory);
            directory = Path.GetFullPath(directory);

            // If it is a different path then the last time this function was executed, get files in that Path.

            if (LastDirectory != directory)
            {
                LastDirectory = directory;

                try
                {
                    DirectoryFiles = Directory.GetFiles(directory);
                }
                catch (Exception e)
                {
                    // Clearing this forces a fresh listing on the next call instead of reusing a
                    // stale or null DirectoryFiles.
                    LastDirectory = null;

                    Logger.Print(StringTable.GetString2() + directory + StringTable.GetString3() + e.Message);

                    return StringTable.GetString4();
                }
            }

            // Matching ignores case, and the name returned is the one found on disk, with its real
            // casing. If names differ only by case, the first one in listing order wins.
            string findme = Path.GetFileName(path).ToLower();
                                                              
            foreach (string p in DirectoryFiles)
                if (Path.GetFileName(p).ToLower() == findme) return p;

            return StringTable.GetString4();
        }

        public static Package LoadFile(string path)
        {
            // The cache key is the resolved on-disk path, so differently cased spellings of one
            // file share a single entry.
            path = FileCache.ResolveFilePath(path);

            // Initialize must run before this, otherwise FilesByPath is null and this throws.
            Package cached = GetCached(path);

            if (cached != null) return cached;

            // If not cached yet, load it.

            if (File.Exists(path))
            {
                byte[] data = null;

                try
                {
                    data = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    Logger.Print(StringTable.GetString5() + e.Message);

                    // A failed read caches nothing, so a later call tries to read the file again.
                    return null;
                }

                Package loaded = new Package(path, data);

                LoadedFiles.Add(loaded);
                // This cannot hit a duplicate key, because GetCached has already returned for any
                // path that is stored.
                FilesByPath.Add(path, loaded);

                return loaded;
            }

            return null;
        }

        public static Package GetCached(string path)
        {
            Package cached = null;

            if (FilesByPath.TryGetValue(path, out cached))
            {
                return cached;
            }
            else
            {
                return null;
            }
        }

        public static void WriteSegment(string path, byte[] buffer, int bufferstart, int writebytecount)
        {
            byte[] data = new byte[writebytecount];

            // A range outside buffer throws here, before the try, so it is not logged. Only write
            // errors are caught, and they are logged, not rethrown.
            Buffer.BlockCopy(buffer, bufferstart, data, 0, writebytecount);

            try
            {
                File.WriteAllBytes(path, data);
            }
            catch (Exception e)
            {
                Logger.Print(StringTable.GetString6() + path + StringTable.GetString7() + e.Message);
            }
        }

        public static void WriteSegment(string path, ByteBuffer buffer, int bufferstart, int writebytecount) { WriteSegment(path, buffer.Data, bufferstart, writebytecount); }

        public static long GetFileSize(string path)
        {
            if (File.Exists(path))
            {
                FileInfo fi = new FileInfo(path);

                return fi.Length;
            }

            // Returns -1 for a missing file, so 0 still means an existing empty file.
            return -1;
        }
    }

    public class NextFile // Executable file with a 512 byte header.
    {
        public byte[] Magic;                    //   4 bytes, "Next"
        public byte[] Version;                  //   4 bytes, "V1.0"

        public byte RamRequired;                //   1 byte
        public byte BankCount;                  //   1 byte

        public byte HeaderFlagsA;               //   1 byte
        public byte HeaderFlagsB;               //   1 byte

        public ushort StackPointer;             //   2 bytes, low byte first
        public ushort ProgramCounter;           //   2 bytes, low byte first
        public ushort ThirdWord;                //   2 bytes, low byte first

        public byte[] BankFlags;                // 112 bytes

        public byte Tag1;                       //   1 byte
        public byte Tag2;                       //   1 byte
        public byte Tag3;                       //   1 byte
        public byte Tag4;                       //   1 byte

        public byte[] TrailerData;              // 378 bytes

        public NextFile()
        {
            Magic = new byte[4];
            Version = new byte[4];

            BankFlags = new byte[112];
            TrailerData = new byte[378];

            Magic[0] = (byte)'N';
            Magic[1] = (byte)'e';
            Magic[2] = (byte)'x';
            Magic[3] = (byte)'t';

            Version[0] = (byte)'V';
            Version[1] = (byte)'1';
            Version[2] = (byte)'.';
            Version[3] = (byte)'0';

            Tag1 = 0;
            Tag2 = 0;
            Tag3 = 0;
            Tag4 = 0;
        }

        // path = file to create.
        // buffer = bytes emitted in the assemble.
        // bufferstart = location to start copying from in the buffer for this data input.
        // bytecount = number of bytes to copy.  (bufferstart to bufferstart + bytecount - 1) are the data.

        public void WriteFile(string path, byte[] buffer, int bufferstart, int bytecount)
        {
            // The header is 512 bytes: 4 + 4 + 1 + 1 + 1 + 1 + 6 + 112 + 4 + 378. BankFlags must
            // stay 112 long and TrailerData 378 long for the header to end exactly where the code
            // copy starts at offset 512.
            byte[] data = new byte[512 + bytecount];

            // Make header.

            int k = 0;

            data[k++] = Magic[0];
            data[k++] = Magic[1];
            data[k++] = Magic[2];
            data[k++] = Magic[3];

            data[k++] = Version[0];
            data[k++] = Version[1];
            data[k++] = Version[2];
            data[k++] = Version[3];

            data[k++] = RamRequired;
            data[k++] = BankCount;

            data[k++] = HeaderFlagsA;
            data[k++] = HeaderFlagsB;

            // The three words are stored low byte first. For example, 0x8000 is written as 0x00
            // then 0x80.
            data[k++] = (byte)(StackPointer & 0xff);
            data[k++] = (byte)((StackPointer >> 8) & 0xff);

            data[k++] = (byte)(ProgramCounter & 0xff);
            data[k++] = (byte)((ProgramCounter >> 8) & 0xff);

            data[k++] = (byte)(ThirdWord & 0xff);
            data[k++] = (byte)((ThirdWord >> 8) & 0xff);

            for (int i = 0; i < 112; i++) data[k++] = BankFlags[i];

            data[k++] = Tag1;
            data[k++] = Tag2;
            data[k++] = Tag3;
            data[k++] = Tag4;

            for (int i = 0; i < TrailerData.Length; i++) data[k++] = TrailerData[i];

            // Copy assembled code after the header.

            int start = bufferstart;
            int write = 512;

            for (int i = 0; i < bytecount; i++) data[write++] = buffer[start++];

            // Creates the file.

            try
            {
                File.WriteAllBytes(path, data);
            }
            catch (Exception e)
            {
                Logger.Print(StringTable.GetString8() + e.Message);
            }
        }
    }

    public class ByteBuffer  // Byte buffer over raw bytes.
    {
        private byte this[int index]
        {
            get
            {
                return Data[index];
            }
            set
            {
                Data[index] = value;
            }
        }

        public string GetText()                  // Whole buffer as a string, cached.
        {
            if (Data == null)
                return StringTable.GetString4();

            // The text is built once. Later writes to Data are not reflected.
            if (read == StringTable.GetString4()) read = BytesToString(Data);

            return read;
        }

        private string read = StringTable.GetString4();

        public byte[] Data;
        public int Position;

        public ByteBuffer()
        {
            Position = 0;
        }

        public ByteBuffer(ByteBuffer b)
        {
            this.Position = b.Position;
            // The Data array is shared with b, not copied, so writes through either buffer show in
            // both.
            this.Data = b.Data;
            this.read = b.read;
        }

        // Creates a buffer with requested size.
        public ByteBuffer(int size)
        {
            Data = new byte[size];
            Position = 0;
        }

        // Wraps an existing byte array.

        public ByteBuffer(byte[] data)
        {
            this.Data = data;
            Position = 0;
        }

        // Number of bytes in the buffer.

        public int GetLength()
        {
            return Data.Length;
        }

        public bool IsAtEnd()
        {
            if (Position >= Data.Length) return true;

            return false;
        }

        public byte ReadByte()
        {
            // At the end this returns 0 without advancing. A 0 byte in the data reads the same, so
            // use IsAtEnd to tell them apart.
            if (Position >= Data.Length) return 0;

            return Data[Position++];
        }

        public void StepBack()
        {
            Position--;

            // Clamped, so stepping back at the start keeps Position at 0.
            if (Position < 0) Position = 0;
        }

        public char ReadChar()
        {
            if (Position >= Data.Length) return '\0';

            return (char)Data[Position++];
        }

        public char PeekChar()
        {
            if (Position >= Data.Length) return '\0';

            return (char)Data[Position];
        }

        public byte PeekByte()
        {
            if (Position >= Data.Length) return 0;

            return Data[Position];
        }

        public void WriteByteAt(int i, int b)
        {
            Data[i] = (byte)(b & 0xff);
        }

        /// <summary>
        /// Low byte first. Bits above 16 in w are dropped.
        /// </summary>
        public void WriteUInt16At(int i, int w)
        {
            Data[i] = (byte)(w & 0xff);
            Data[i + 1] = (byte)((w >> 8) & 0xff);
        }

        public void WriteByte(int b)
        {
            Data[Position++] = (byte)(b & 0xff);
        }

        public void WriteUInt16(int w)
        {
            Data[Position++] = (byte)(w & 0xff);
            Data[Position++] = (byte)((w >> 8) & 0xff);
        }

        /// <summary>
        /// Consumes up to and including the first CR or LF. A following byte of the other kind is
        /// also consumed, so CR LF and LF CR count as one break, while CR CR counts as two. Without
        /// any break, this stops at the end of the data.
        /// </summary>
        public void SkipLineBreak()
        {
            // Needed for - once an error occurs -
            // we have to ignore lines in particular,
            // moving ahead in the input line buffer.

            while (Position < Data.Length)
            {
                int b = ReadChar();

                if (b == 0x0d)
                {
                    b = PeekByte();

                    if (b != 0x0a)
                    {
                        break;
                    }
                    else
                    {
                        ReadChar();

                        return;
                    }
                }
                else
                if (b == 0x0a)
                {
                    b = PeekByte();

                    if (b != 0x0d)
                    {
                        break;
                    }
                    else
                    {
                        ReadChar();

                        return;
                    }
                }
            }
        }

        public static string BytesToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // Each byte becomes the char with the same code, 0 to 255, with no multi-byte
                // decoding.
                sb.Append((char)data[i]);
            }

            return sb.ToString();
        }

        public static ByteBuffer FromFile(string path)
        {
            if (File.Exists(path))
            {
                // Returns null when the file is missing. A read error is not caught here.
                return new ByteBuffer(File.ReadAllBytes(path));
            }

            return null;
        }

        public void SaveSegment(string path, int bufferstart, int writebytecount)
        {
            byte[] data = new byte[writebytecount];

            Buffer.BlockCopy(this.Data, bufferstart, data, 0, writebytecount);

            try
            {
                File.WriteAllBytes(path, data);
            }
            catch (Exception e)
            {
                Logger.Print(StringTable.GetString6() + path + StringTable.GetString7() + e.Message);
            }
        }
    }

    public class SnapshotFile // Memory snapshot file.
    {
        public bool HasExtension;               // Extended format with additional memory banks.
        public byte RegisterI;
        public ushort ShadowHL;
        public ushort ShadowDE;
        public ushort ShadowBC;
        public ushort ShadowAF;
        public ushort RegisterHL;
        public ushort RegisterDE;
        public ushort RegisterBC;
        public ushort RegisterIY;
        public ushort RegisterIX;
        public byte Interrupts;
        public byte RegisterR;
        public ushort RegisterAF;
        public ushort StackPointer;
        public byte InterruptMode;
        public byte Border;
        public ushort ProgramCounter;
        public byte[] Buffer;

        public SnapshotFile()
        {
            HasExtension = false;
            ShadowHL = 10072;
            ShadowDE = 13979;
            ShadowBC = 0;
            ShadowAF = 68;
            RegisterAF = 84;
            RegisterR = 0;
            Interrupts = 0;
            RegisterHL = 11563;
            RegisterDE = 23772;
            RegisterBC = 32768;
            RegisterIY = 23610;
            RegisterIX = 65340;
            Border = 7;
            InterruptMode = 1;
            StackPointer = (ushort)EngineState.StackPointer;
            // 49152 bytes of base memory plus 81920 bytes for the extension.
            Buffer = new byte[131072];
        }

        // path = file to create.

        public void Save(string path)
        {
            // The 27-byte header is followed by 49152 bytes of memory (Buffer[0..49151]). The
            // extension adds the ProgramCounter word, two zero bytes and 81920 more bytes, giving
            // 131103 bytes in total.
            int size = 27 + 49152;

            if (HasExtension)
            {
                size += 2 + 1 + 1 + 81920;
            }

            byte[] data = new byte[size];

            // Make header.

            int k = 0;

            data[k++] = RegisterI;
            data[k++] = (byte)(ShadowHL & 0xff);
            data[k++] = (byte)((ShadowHL >> 8) & 0xff);
            data[k++] = (byte)(ShadowDE & 0xff);
            data[k++] = (byte)((ShadowDE >> 8) & 0xff);
            data[k++] = (byte)(ShadowBC & 0xff);
            data[k++] = (byte)((ShadowBC >> 8) & 0xff);
            data[k++] = (byte)(ShadowAF & 0xff);
            data[k++] = (byte)((ShadowAF >> 8) & 0xff);
            data[k++] = (byte)(RegisterHL & 0xff);
            data[k++] = (byte)((RegisterHL >> 8) & 0xff);
            data[k++] = (byte)(RegisterDE & 0xff);
            data[k++] = (byte)((RegisterDE >> 8) & 0xff);
            data[k++] = (byte)(RegisterBC & 0xff);
            data[k++] = (byte)((RegisterBC >> 8) & 0xff);
            data[k++] = (byte)(RegisterIY & 0xff);
            data[k++] = (byte)((RegisterIY >> 8) & 0xff);
            data[k++] = (byte)(RegisterIX & 0xff);
            data[k++] = (byte)((RegisterIX >> 8) & 0xff);
            data[k++] = Interrupts;
            data[k++] = RegisterR;
            data[k++] = (byte)(RegisterAF & 0xff);
            data[k++] = (byte)((RegisterAF >> 8) & 0xff);

            // Without the extension, ProgramCounter is pushed into memory below StackPointer.

            if (!HasExtension)
            {
                // This changes the StackPointer field itself, so every call without the extension
                // moves it down 2 more and pushes ProgramCounter again. Buffer[0] stands for address
                // 16384. For example, StackPointer 32768 becomes 32766, with ProgramCounter's low byte
                // at Buffer[16382] and its high byte at Buffer[16383]. StackPointer must be at least
                // 16386 here, or the index goes negative and throws outside the try.
                StackPointer -= 2;
                Buffer[StackPointer - 16384 + 1] = (byte)((ProgramCounter >> 8) & 0xff);
                Buffer[StackPointer - 16384] = (byte)(ProgramCounter & 0xff);
            }

            // This is written after any push, so the file records the lowered StackPointer.
            data[k++] = (byte)(StackPointer & 0xff);
            data[k++] = (byte)((StackPointer >> 8) & 0xff);
            data[k++] = InterruptMode;
            data[k++] = Border;

            for (int i = 0; i < 49152; i++) data[k++] = Buffer[i];

            if (HasExtension)
            {
                data[k++] = (byte)(ProgramCounter & 0xff);
                data[k++] = (byte)((ProgramCounter >> 8) & 0xff);
                data[k++] = 0;
                data[k++] = 0;

                // The banks after the first 48K are taken from Buffer[49152..131071]. This is why
                // Buffer is 131072 bytes long.
                int start = 49152;

                for (int i = 0; i < 81920; i++) data[k++] = Buffer[start + i];
            }

            // Creates the file.

            try
            {
                File.WriteAllBytes(path, data);
            }
            catch (Exception e)
            {
                Logger.Print(StringTable.GetString9() + e.Message);
            }
        }
    }
}
