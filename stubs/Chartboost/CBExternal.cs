// Stand-in for the Chartboost plug-in (not the real plug-in): it shows nothing, so the back key is never consumed.
namespace ChartboostSDK
{
    public static class CBExternal
    {
        public static bool onBackPressed() { return false; }
    }
}
