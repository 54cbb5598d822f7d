using System.IO;

namespace Veltenex.Types
{
    public class ByteBlock
    {
        protected byte[] data;
        protected bool Changed = false;

        public ByteBlock(int size)
        {
            data = new byte[size];
        }

        public ByteBlock(byte[] data)
        {
            this.data = data;
        }

        public ByteBlock(Stream fs, int size)
        {
            data = new byte[size];
            // A stream may hand back fewer bytes than asked; read on until the block is full or
            // the stream ends.
            int got = 0, n;
            while (got < size && (n = fs.Read(data, got, size - got)) > 0) got += n;
        }



        public byte this[int offset]
        {
            get
            {
                return data[offset];
            }
            set
            {
                data[offset] = value;
                Changed = true;
            }
        }

        public bool IsDirty
        {
            get
            {
                return Changed;
            }
        }





    }
}
