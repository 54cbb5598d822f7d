/*
 * Provides an object array that enlarges itself when written past its end, plus a typed wrapper
 * that starts at 128 slots in doubling mode. Reads never grow the array, so a read past Length
 * throws the array's IndexOutOfRangeException.
 */
using System;

namespace Veltenex.Types
{
    public class DArray<T>
    {
        DArray darr=null;

        public DArray()
        {
            darr = new DArray(128, DArray.GrowMode.GrowDouble);
        }

        public T this[int offset]
        {
            get
            {
                return (T)darr[offset];
            }
            set
            {
                darr[offset] = value;
            }
        }
    }

    /// <summary>
    /// Grow Array
    /// </summary>
    public class DArray
    {
        public enum GrowMode
        {
            GrowStep,
            GrowDouble,
            GrowHalf
        }

        protected object[] arr;
        protected GrowMode Mode = GrowMode.GrowStep;

        public DArray(int Length, GrowMode Mode)
        {
            arr = new object[Length];
            this.Mode = Mode;
        }

        public object this[int offset]
        {
            get
            {
                return arr[offset];
            }
            set
            {
                // Each call to Grow may add only a little, so the loop repeats until the index
                // fits; e.g. doubling from 128 to reach offset 300 goes to 256 and then to 512.
                while(offset >= arr.Length)
                    Grow();

                arr[offset] = value;
            }
        }

        public int Length
        {
            get
            {
                return arr.Length;
            }
        }

        protected void Grow()
        {
            int Size = arr.Length;

            switch (Mode)
            {
                case GrowMode.GrowStep:
                    Size++;
                    break;
                case GrowMode.GrowHalf:
                    // Integer halving: a length of 10 becomes 15, but a length of 1 stays 1 until
                    // the guard below.
                    Size += (Size / 2);
                    break;
                case GrowMode.GrowDouble:
                    Size = Size * 2;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Catches any mode that did not enlarge the array, such as 0 doubled or 1 grown by
            // half, and forces at least one new slot.
            if (Size <= arr.Length)
                Size = arr.Length + 1;
            object[] narr = new object[Size];
            for (int i = 0; i < arr.Length; i++) {
                narr[i] = arr[i];
            } 
            arr = narr;
        }
    }
}
