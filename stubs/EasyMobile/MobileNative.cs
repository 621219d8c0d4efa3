// Stand-in for EasyMobile's native share and rating request (headless, for this project).
using UnityEngine;

namespace EasyMobile
{
    public static class MobileNativeShare
    {
        /// <summary>A blank texture the size of the 16:9 screen.</summary>
        public static Texture2D CaptureScreenshot()
        {
            Engine.Print("Share: screenshot captured");
            return new Texture2D(Screen.width, Screen.height);
        }

        public static void ShareTexture2D(Texture2D texture, string filename, string message)
        {
            Engine.Print("Share: " + filename + " \"" + message + "\"");
        }
    }

    public static class MobileNativeRatingRequest
    {
        public static bool IsRatingRequestDisabled() { return false; }

        public static void RequestRating() { Engine.Print("Rating: request shown"); }
    }
}
