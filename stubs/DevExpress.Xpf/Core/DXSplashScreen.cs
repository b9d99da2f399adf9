// Stand-in for DevExpress's DXSplashScreen: only the static Close() the login window calls.
namespace DevExpress.Xpf.Core
{
    public static class DXSplashScreen
    {
        /// <summary>
        /// Closes the splash screen if one is shown. This program never shows one, so this does
        /// nothing.
        /// </summary>
        public static void Close()
        {
        }
    }
}
