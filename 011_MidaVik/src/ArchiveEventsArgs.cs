/*
 * Event payloads for fetching a device file, one carrying the retrieved raw bytes with any
 * exception raised, the other a single integer progress value.
 */
namespace MidaVik
{
    public class GetValneviaXFileCompleteArgs : System.EventArgs
    {
        byte[] _deviceRawInfo;
        ushort _devicePid;

        public GetValneviaXFileCompleteArgs(byte[] valneviaXfile, System.Exception e)
        {
            Archive = valneviaXfile;
            Exception = e;
        }

        /// <summary>
        /// The file's bytes are exposed under the name Archive, as passed to the constructor.
        /// </summary>
        public byte[] Archive { get; }

        public System.Exception Exception { get; }
    }

    public class GetValneviaXFileProgressArgs : System.EventArgs
    {
        public GetValneviaXFileProgressArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
