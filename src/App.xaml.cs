/*
 * Shows a window hosting the loading page, built from the application's resources, then
 * initializes DLL at startup, and uninitializes DLL when the application exits.
 */
using System.Windows;

namespace AsInsWiz_CSharp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new Window { Content = new Loading_Page.Loading_Page(Resources) }.Show();
            DLL.Dll_Initialize();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            DLL.Dll_UnInitialize();
        }
    }
}
