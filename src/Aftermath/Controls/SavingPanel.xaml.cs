/*
 * Shows a busy panel driven by the IsLoading dependency property. DisplayControl sets it to true,
 * and a one-second timer clears it again on its second tick, so the panel stays up about two
 * seconds. The close button runs the optional ClosePanelCommand and hides the panel at once, while
 * Message and SubMessage supply the text shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Aftermath.Controls
{
    /// <summary>
    /// Interaction logic for SavingPanel.xaml
    /// </summary>
    public partial class SavingPanel : UserControl
    {
        private System.Windows.Forms.Timer _timer;
        private int _count;

        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(SavingPanel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(SavingPanel), new UIPropertyMetadata("Loading..."));
        public static readonly DependencyProperty SubMessageProperty = DependencyProperty.Register("SubMessage", typeof(string), typeof(SavingPanel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ClosePanelCommandProperty = DependencyProperty.Register("ClosePanelCommand", typeof(ICommand), typeof(SavingPanel));


        public SavingPanel()
        {
            InitializeComponent();
            _count = 0;
            // A Windows Forms timer raises Tick on the thread that created it, here the UI thread,
            // so the tick handler can set dependency properties directly.
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        public void DisplayControl()
        {
            // Resetting the counter means two further ticks are needed before the panel hides.
            _count = 0;
            _timer.Start();
            IsLoading = true;
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            // Trace: the first tick finds _count at 0 and only raises it to 1; the second finds 1,
            // stops the timer and hides the panel, about two seconds after DisplayControl.
            if (_count > 0)
            {
                _timer.Stop();
                IsLoading = false;
            }
            _count++;
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public string SubMessage
        {
            get { return (string)GetValue(SubMessageProperty); }
            set { SetValue(SubMessageProperty, value); }
        }

        public ICommand ClosePanelCommand
        {
            get { return (ICommand)GetValue(ClosePanelCommandProperty); }
            set { SetValue(ClosePanelCommandProperty, value); }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // The command is optional; without one the click only hides the panel, and a running
            // timer still sets IsLoading to false again on its second tick.
            if (ClosePanelCommand != null)
                ClosePanelCommand.Execute(null);
            IsLoading = false;
        }
    }
}
