using System.Windows;

namespace NordaRio;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        // Raises the Startup event; skipping it silences any Startup handlers.
        base.OnStartup(e);
    }
}
