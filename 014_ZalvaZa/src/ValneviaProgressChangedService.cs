/*
 * Base class that passes progress values to one subscriber, on the synchronization context current
 * when it subscribed.
 */
using System;
using System.Threading;

namespace ZalvaZa
{
    public abstract class ValneviaProgressChangedService : IDisposable
    {
        private Action<double> _onProgressChanged;
        private SynchronizationContext _context;

        public void SubscribeToProgressChanged(Action<double> onProgressChanged)
        {
            // Subscribe from the thread whose context should run callbacks; with none, they run on
            // the notifying thread.
            _context = SynchronizationContext.Current;
            _onProgressChanged = onProgressChanged;
        }

        protected void NotifyProgressChanged(double newValue)
        {
            if (_context != null)
            {
                _context.Send(o => { _onProgressChanged?.Invoke((double) o); }, newValue);
            }
            else
            {
                _onProgressChanged?.Invoke(newValue);
            }

            // At 100 or more the subscriber is dropped until it subscribes again.
            if (newValue >= 100)
            {
                _onProgressChanged = null;
            }
        }

        public virtual void Dispose()
        {
            _onProgressChanged = null;
        }
    }
}
