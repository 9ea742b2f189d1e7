/*
 * A fixed number of bits (default 32), stored in 32-bit words. Bits past the size read as false
 * and are not stored.
 */
namespace FenteDex
{
    public class BitSet
    {
        private uint[] mWords;
        private int mNumBits;

        public BitSet()
            : this(32)
        {
        }

        public BitSet(int numBits)
        {
            mNumBits = numBits > 0 ? numBits : 0;
            mWords = new uint[(mNumBits + 31) / 32];
        }

        public bool Get(int index)
        {
            if (index < 0 || index >= mNumBits)
                return false;
            return (mWords[index >> 5] & (1u << (index & 31))) != 0;
        }

        public void set(int index, bool value)
        {
            if (index < 0 || index >= mNumBits)
                return;
            if (value)
                mWords[index >> 5] |= (1u << (index & 31));
            else
                mWords[index >> 5] &= ~(1u << (index & 31));
        }

        /// <summary>
        /// Writes the low nbBits bits of value from bit start on (bit 0 of value at start).
        /// </summary>
        public void SetUint(uint value, int start, int nbBits)
        {
            for (int i = 0; i < nbBits; ++i)
            {
                set(start + i, ((value >> i) & 1u) != 0);
            }
        }

        public void ClearAll()
        {
            for (int i = 0; i < mWords.Length; ++i)
                mWords[i] = 0;
        }
    }
}
