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
            fs.Read(data,0,size);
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
