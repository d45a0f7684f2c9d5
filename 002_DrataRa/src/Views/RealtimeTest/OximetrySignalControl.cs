using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;

namespace DrataRa.Views.RealtimeTest
{
    public class OximetrySignalControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        int cycle;

        public OximetrySignalControl()
        {
            InitializeComponent();
        }

        private List<Rectangle> _rectangles;
        private List<Rectangle> Rectangles => _rectangles ?? (_rectangles = ParentGrid.Children.Cast<Rectangle>().Reverse().ToList());

        private int RectanglesCount => Rectangles.Count;

        private Style _filledStyle;
        private Style FilledStyle => _filledStyle ?? (_filledStyle = ParentGrid.Resources["FilledRectangle"] as Style);

        private Style _emptyStyle;
        private Style EmptyStyle => _emptyStyle ?? (_emptyStyle = ParentGrid.Resources["EmptyRectangle"] as Style);

        internal async void ChangeSignal(int signal)
        {
            this.cycle++;

            Rectangles.ForEach(r => r.Style = EmptyStyle);

            if (signal > 0)
            {
                var currentCycle = this.cycle;
                for (int i = 0; i < RectanglesCount; i++)
                {
                    if (i < signal)
                    {
                        Rectangles[i].Style = FilledStyle;
                    }
                    else
                    {
                        Rectangles[i].Style = EmptyStyle;
                    }

                    if (currentCycle == cycle)
                    {
                        await System.Threading.Tasks.Task.Delay(400 / signal);

                    }

                    if (currentCycle != cycle)
                    {
                        return;
                    }
                }
            }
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
            System.Uri resourceLocater = new System.Uri("/VALNEVIA Spiro;V2.1.11.0;component/views/oximetryexam/realtime/elements/oximetrysignalcontrol.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.13.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.ParentGrid = (System.Windows.Controls.Grid)(target);
                return;
            }
            this._contentLoaded = true;
        }

        internal System.Windows.Controls.Grid ParentGrid;
        private bool _contentLoaded;
    }
}
