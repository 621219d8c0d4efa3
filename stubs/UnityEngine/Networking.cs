// Stand-in for Unity's UnityEngine.Networking namespace (headless, for this project): the game only imports it;
// file reading goes through WWW.
namespace UnityEngine.Networking
{
    public static class UnityWebRequest { }
}
