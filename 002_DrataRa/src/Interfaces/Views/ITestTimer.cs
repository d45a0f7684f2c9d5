/*
 * Controls a test timer and its animation, with a settable duration, a countdown mode and a
 * changeable label.
 */
namespace DrataRa.Interfaces.Views
{
    public interface ITestTimer
    {
        bool IsRunning { get; }
        bool IsCountdownTimer { get; set; }
        void ChangeTimerLabel(string text);
        void StartAnimation();
        void StartTimer();
        void StopAnimation();
        void PauseTimer();
        int TestDuration { get; set; }
    }
}
