// Stands in for the host's setup view and the base of its pages. Only UserControlBase derives
// from WPF: Mono, which runs the tests, can't load a class with a WPF-typed field.
namespace WixInstallBA
{
    using System.Windows;
    using System.Windows.Controls;

    public class SetupView
    {
        public int PageIndex { get; private set; }

        public bool IsCanceled { get; private set; }

        public void ButtonClick_PageChangeNext(object sender, RoutedEventArgs e)
        {
            PageIndex++;
        }

        public void ButtonClick_PageChangeBack(object sender, RoutedEventArgs e)
        {
            PageIndex--;
        }

        public void ButtonClick_PageChange_Cancel(object sender, RoutedEventArgs e)
        {
            IsCanceled = true;
        }
    }

    public class UserControlBase : UserControl
    {
        public UserControlBase()
        {
            DataContext = WixInstallBA.SetupViewModel;
        }

        protected void ButtonClick_PageChangeNext(object sender, RoutedEventArgs e)
        {
            WixInstallBA.SetupView.ButtonClick_PageChangeNext(sender, e);
        }

        protected void ButtonClick_PageChangeBack(object sender, RoutedEventArgs e)
        {
            WixInstallBA.SetupView.ButtonClick_PageChangeBack(sender, e);
        }
    }
}
