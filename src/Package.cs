/*
 * Package pairs a key with a byte array and wraps the same array in a ByteBuffer. Length asks that
 * buffer for its length.
 */
using StringStore;

namespace App
{
    public class Package
    {
        public string Key = null;
        public ByteBuffer Reader = null;
        public byte[] Data = null;

        public int Length()
        {
            return Reader.GetLength();
        }

        public Package(string key, byte[] data)
        {
            Data = data;
            Key = key;
            Reader = new ByteBuffer(data);
        }
    }
}
