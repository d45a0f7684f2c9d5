/*
 * Base for real-time test view models, resolving the device from the shared main view model on
 * each access and giving empty subscribe and unsubscribe hooks for subclasses.
 */
using MidaVik;


namespace DrataRa.ViewModels
{
    public abstract class RealTimeTestViewModel : DesertViewModel
    {
        internal ValneviaDevice Device => MainUserControlViewModel.Instance.ConnectedDevice;
        public string DeviceName => Device?.Info.Name;

        internal virtual void UnsubscribeFromEvents()
        {
            
        }

        internal virtual void SubscribeToDeviceEvents()
        {
            
        }
    }
}
