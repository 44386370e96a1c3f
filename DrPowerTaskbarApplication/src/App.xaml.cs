using System.Windows;

namespace DrPowerTaskbarApplication
{
    /// <summary>
    /// Opens MainWindow, which keeps itself hidden behind the tray icon; closing it ends the
    /// program.
    /// </summary>
    public partial class App : Application
    {
    }
}
