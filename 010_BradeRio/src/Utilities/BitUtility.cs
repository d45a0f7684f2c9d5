/*
 * Bit tests and bit setting on an int, by bit position (a byte, turned into a one-bit mask) or by
 * a ready mask.
 */
namespace BradeRio.Utilities
{
    public static class BitUtility
    {
        private static bool IsBitSet(int value, int mask)
        {
            return (value & mask) != 0;
        }

        /// <summary>
        /// This overload takes a mask, so an int argument such as IsBitZero(v, 4) tests mask 4,
        /// which is bit 2, not bit 4.
        /// </summary>
        public static bool IsBitZero(int value, int mask)
        {
            return !IsBitSet(value, mask);
        }

        private static int SetBit(int value, int mask, bool shouldSetToOne)
        {
            if (!shouldSetToOne)
            {
                return ~mask & value;
            }
            else
            {
                return mask | value;
            }
        }

        public static bool IsBitSet(int value, byte position)
        {
            return IsBitSet(value, GetMask(position));
        }

        public static bool IsBitZero(int value, byte position)
        {
            return IsBitZero(value, GetMask(position));
        }

        public static int SetBit(int value, byte position, bool shouldSetToOne)
        {
            return SetBit(value, GetMask(position), shouldSetToOne);
        }

        private static int GetMask(byte position)
        {
            // C# uses only the low five bits of the shift count, so position 32 gives the same
            // mask as 0.
            var mask = 1 << position;
            return mask;
        }
    }
}
