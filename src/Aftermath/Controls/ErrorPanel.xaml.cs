using System.Windows;
using System.Windows.Controls;

namespace Aftermath.Controls
{
    /// <summary>
    /// Interaction logic for ErrorPanel.xaml: covers the view with an error while IsLoading is true
    /// </summary>
    public partial class ErrorPanel : UserControl
    {
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(ErrorPanel), new UIPropertyMetadata(false));

        public ErrorPanel()
        {
            InitializeComponent();
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            IsLoading = false;
        }
    }
}
