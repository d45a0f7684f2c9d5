namespace SymeTro
{
    internal interface iProtocol
    {
        void GetUsbAreaLastStructure(Protocol currProtocol);

        /// <summary>
        /// This will handling the USBArea
        /// </summary>
        void GetUsbAreaLastValues(byte[] buffer, Protocol currProtocol, BradeRio.Endianness devEndianess);
    }
}
