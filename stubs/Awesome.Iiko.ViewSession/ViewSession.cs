// Plain stand-in for Awesome.Iiko.ViewSession, the maker's view library (not served):
// iikoFront's views are not rebuilt here, so a session opens and shuts no window.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
