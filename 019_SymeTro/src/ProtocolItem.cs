namespace SymeTro
{
    /// <summary>
    /// The Protocol part (with or without a value)
    /// </summary>
    internal class ProtocolItem
    {
        private int _offset;
        private int _length;

        /// <summary>
        /// Constructor
        /// </summary>
        internal ProtocolItem(int offset, int length)
        {
            _offset = offset;
            _length = length;
        }

        /// <summary>
        /// Offset within the current buffer
        /// </summary>
        internal int offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// Length within the current buffer
        /// </summary>
        internal int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Value
        /// </summary>
        internal int Value
        {
            get; set;
        }

        /// <summary>
        /// Value in bynary form
        /// </summary>
        internal byte[] BinaryStream
        {
            get; set;
        }

        public string GetStringFromBinaryStream(byte Terminator, bool SwapWords)
        {
            if (BinaryStream == null)
            {
                return "";
            }


            var tmpString = new System.Text.StringBuilder();
            byte[] tmpBytes = BinaryStream;
            if (SwapWords)
            {
                tmpBytes = (byte[])BinaryStream.Clone();
                SwapArray(tmpBytes, (byte)0);
            }

            for (int i = 0; i <= tmpBytes.Length - 1; i++)
            {
                byte tmpChar = tmpBytes[i];

                if (tmpChar >= 32)
                { // 0x20
                    if (tmpChar == Terminator)
                        break;

                    string chkStr = char.ConvertFromUtf32(tmpChar);
                    tmpString.Append(chkStr);
                }
            }
            return tmpString.ToString();
        }
        /// <summary>
        /// Swap the array
        /// </summary>
        /// <param name="Array">the array to swap</param>
        /// <param name="swappingMethod">the method to swap, thus far there is only one method but maybe this might change</param>
        private void SwapArray(byte[] Array, byte swappingMethod)
        {
            switch (swappingMethod)
            {
                case 0:
                    for (int i = 1; i < Array.Length; i = i + 2)
                    {
                        byte ByteTmpSlot = Array[i - 1];
                        Array[i - 1] = Array[i];
                        Array[i] = ByteTmpSlot;
                    }
                    break;
            }
        }
    }
}
