// Stand-in for Unity Ads (UnityEngine.Advertisements) (headless, for this project): ads are ready once
// initialized.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool s_initialized;

        static Advertisement() { Engine.Resetting += () => s_initialized = false; }

        public static void Initialize(string gameId)
        {
            Engine.Print("Ads: initialize " + gameId);
            s_initialized = true;
        }

        public static bool IsReady(string placementId) { return s_initialized; }
    }
}
