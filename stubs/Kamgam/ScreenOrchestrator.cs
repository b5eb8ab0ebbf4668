// Stand-in for Kamgam Settings Generator's ScreenOrchestrator (Kamgam.SettingsGenerator): hands screen requests on to UnityEngine.Screen.
namespace Kamgam.SettingsGenerator
{
    public class ScreenOrchestrator
    {
        static ScreenOrchestrator instance;
        public static ScreenOrchestrator Instance => instance ??= new ScreenOrchestrator();

        public void RequestFullScreen(bool fullScreen) => UnityEngine.Screen.fullScreen = fullScreen;
    }
}
