/*
 * Event data pairing an error kind with a readable description.
 */
namespace LandaBex.Token
{

    public class SmartErrorEventArgs : EventArgs
    {
        public SmartErrorEnum SmartErrorEnum { get; set; }
        public string ErrorDescription { get; set; }
    }
}
