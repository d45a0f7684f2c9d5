/*
 * Holds a one-way stop flag that RequestStop sets and GetShouldStop reads.
 */
namespace CyreMex
{
    class CUpgradeThread
    {
        /// <summary>
        /// Volatile, so a polling thread sees a stop set on another thread.
        /// </summary>
        private volatile bool _shouldStop = false;

        public bool GetShouldStop()
        {
            return _shouldStop;
        }

        public void RequestStop()
        {
            _shouldStop = true;
        }

        public UInt16 Verify = 0;
    }
}
