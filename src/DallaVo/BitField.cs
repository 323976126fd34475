/*
 * Stores a fixed number of boolean flags packed eight to a byte. Bit i is kept in byte i / 8 at
 * position i % 8, least significant first. The indexer reads and sets single bits, checking each
 * index against the declared size. FromInt and ToInt convert to and from a 32-bit integer using
 * the same bit order. Equality, hashing and the binary string all work on the raw bytes, so two
 * fields are equal when their sizes and bytes match.
 */
using System;
using System.Text;

namespace DallaVo
{
    /// <summary>
    /// Defines a BitField, which is an indexable field of bits.
    /// </summary>
    [System.Serializable]
    public class BitField
    {
        #region Consts
        private const int bitsInByte = sizeof(Byte) * 8;
        #endregion

        #region Fields
        /// <summary>
        /// The bit array. Access via the indexes.
        /// </summary>
        [SerialiseInclude]
        private Byte[] bytesArray;
        /// <summary>
        /// The maximum count of bits in this array. Usually the size
        /// of the array multiplied by 8. To get correct results you need to use bit operations
        /// like the indexer.
        /// </summary>
        [SerialiseInclude]
        private readonly int maxBits;
        #endregion

        #region Utility Methods
        /// <summary>
        /// Always builds a 32-bit field and copies each set bit; for 5, bits 0 and 2 are set, which
        /// gives byte 0 the value 5. Bit 31 is included, so negative values survive a round trip
        /// through ToInt.
        /// </summary>
        public static BitField FromInt(int value)
        {
            var bits = new BitField(4 * 8);

            for (int i = 0; i < bits.maxBits; i++)
            {
                int mask = 1 << i;
    
                if ((value & (mask)) != 0)
                {
                    bits[i]=true;
                }
            }

            return bits;

        }

        /// <summary>
        /// Copies the bytes into a fresh array, so changing the clone leaves the original
        /// untouched; the array the constructor allocated is replaced by one of the same length.
        /// </summary>
        public BitField Clone()
        {
            BitField clone = new BitField(maxBits);
            clone.bytesArray = new byte[bytesArray.Length];
        
            for (int i = 0; i < bytesArray.Length; i++)
            {
                clone.bytesArray[i] = bytesArray[i];
            }

            return clone;
        }
    
        /// <summary>
        /// Shifts byte i left by 8 * i bits and ORs it in. A field of at most 32 bits has at most
        /// four bytes, so nothing moves past bit 31. For bytes 0x05 and 0x01 the result is 5 | 256
        /// = 261.
        /// </summary>
        public int ToInt()
        {
            if (this.maxBits > 32)
            {
                throw new InvalidOperationException("By doing this you will lose the precision! Int is 32bit, and your bitfield mask is: " + this.maxBits); 
            }

            int value = 0;

            for (int i = 0; i < bytesArray.Length; i++)
            {
                Byte mask = bytesArray[i];
                int offset = i * bitsInByte;
                value |= (mask << (offset));

            }

            return value;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Allocates the smallest number of bytes that holds the bits: 10 bits gives index 9 and 1
        /// + 9 / 8 = 2 bytes, while 8 bits gives exactly 1. A count of zero or less gives an empty
        /// array, and every indexer access then throws.
        /// </summary>
        public BitField(int totalBitsAmount)
        {
            this.maxBits = totalBitsAmount;
        
            if (totalBitsAmount > 0)
            {
                int index = (totalBitsAmount - 1);
                int byteAmount = 1 + (index / bitsInByte);
                this.bytesArray = new byte[byteAmount];
            }
            else
            {
                this.bytesArray = new byte[0]{};
            }
        }
        #endregion

        #region '[]' Operator
    
        public bool this[System.Int32 bitIndex]
        {
            get
            {
                if (bitIndex < maxBits)
                {
                    // For bit 10, byteIndex is 1 and the mask is 1 << 2 = 4, so the third-lowest
                    // bit of the second byte is read.
                    int byteIndex = bitIndex / bitsInByte;
                    Byte bitMask = bytesArray[byteIndex];
            
                    int maskIndex = bitIndex % bitsInByte;
                    int tmp = 1 << (maskIndex);

                    Byte mask = (byte) (bitMask & tmp);

                    return mask != 0;
                }

                throw new System.ArgumentOutOfRangeException("The bit [" + bitIndex + "] is out of range. Max bit: " + maxBits);
            }

            set
            {
                if (bitIndex < maxBits)
                {
                    int byteIndex = bitIndex / bitsInByte;
                    Byte bitMask = this.bytesArray[ byteIndex ];
                    int maskIndex = bitIndex % bitsInByte;

                    if (value)
                    {
                        int pow = 1 << (maskIndex) ;
                        bitMask |= (byte) (pow);
                    }
                    else
                    {
                        // Clearing ANDs with the inverted mask: for bit 2, the mask 00000100
                        // becomes 11111011, which keeps every other bit of the byte.
                        int pow = 1 << (maskIndex);
                        pow = ~pow;

                        bitMask &= (byte) (pow);
                    }

                    this.bytesArray[byteIndex] = bitMask;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("The bit [" + bitIndex + "] is out of range. Max bit: " + maxBits);
                }
            }
        }

        #endregion

        #region Equals And Comparer

        public static bool operator == (BitField b1, BitField b2)
        {
            if (ReferenceEquals(b1, b2))
            {
                return true;
            }
            if (ReferenceEquals(b1, null) || ReferenceEquals(b2, null))
            {
                return false;
            }

            // Equal sizes give equal array lengths, because every array comes from the
            // constructor's byte count or from Clone, so the loop never runs past b2's array.
            if (b1.maxBits == b2.maxBits)
            {
                for (int i = 0; i < b1.bytesArray.Length; i++)
                {
                    if (b1.bytesArray[i] != b2.bytesArray[i])
                    {
                        return false;
                    }
                }
            
                return true;
            }

            return false;
        }

        public static bool operator != (BitField b1, BitField b2)
        {
            return !(b1 == b2);
        }

        public override bool Equals(System.Object obj)
        {
            return obj is BitField && this == (BitField) obj;
        }

        /// <summary>
        /// Starts from the size and folds in each byte with a factor of 31, so fields that compare
        /// equal always produce the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = maxBits;
            for (int i = 0; i < bytesArray.Length; i++)
            {
                hash = hash * 31 + bytesArray[i];
            }
            return hash;
        }


        /// <summary>
        /// Writes the last byte first so the string reads most significant bit first, with every
        /// byte padded to eight digits; a 10-bit field with bits 0 and 9 set gives
        /// 0000001000000001.
        /// </summary>
        public override string ToString ()
        {
            StringBuilder bin = new StringBuilder(this.maxBits);
        
            for (int i = bytesArray.Length - 1; i >= 0; i--)
            {
                string t = Convert.ToString(bytesArray[i], 2).PadLeft(8, '0');
                bin.Append(t);
            }

            return bin.ToString();
        }
        #endregion

    }
}
