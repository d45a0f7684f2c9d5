using System;
using System.Windows.Media.Animation;

namespace DrataRa.Views.RealtimeTest
{
    public class AnimatedHeart : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {

        public AnimatedHeart()
        {
            InitializeComponent();
        }

        private bool _started;
        private bool _paused;

        private Storyboard HeartAnimation => Resources["HeartAnimation"] as Storyboard;

        private EasingDoubleKeyFrame XKeyFrame => ((HeartAnimation.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame);
        private EasingDoubleKeyFrame YKeyFrame => (HeartAnimation.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame;

        private double CurrentDuration { get; set; }

        internal void Animate(int heartRate)
        {
            var newDuration = 60.0 / heartRate * 0.5;
            if (CurrentDuration < newDuration - 0.05 || CurrentDuration > newDuration + 0.05)
            {
                CurrentDuration = newDuration;
                var newKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(newDuration));
                XKeyFrame.KeyTime = newKeyTime;
                YKeyFrame.KeyTime = newKeyTime;
                if (_started)
                {
                    HeartAnimation.Begin(this, true);
                }
            }
            if (!_started)
            {
                _started = true;
                HeartAnimation.Begin(this, true);
                return;
            }
            if (_paused)
            {
                HeartAnimation.Resume(this);
            }
        }

        internal void Pause()
        {
            _paused = true;
            HeartAnimation.Pause(this);
        }

#pragma warning disable CA1416
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.13.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded == true)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VALNEVIA Spiro;V2.1.11.0;component/views/oximetryexam/realtime/elements/animatedheart.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.13.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.HeartViewbox = (System.Windows.Controls.Viewbox)(target);
                return;
            }
            this._contentLoaded = true;
        }

        internal System.Windows.Controls.Viewbox HeartViewbox;
        private bool _contentLoaded;
    }
}
