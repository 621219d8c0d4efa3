// Stand-in for Unity's Social API (headless, for this project): one local user; Authenticate signs it in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public string id { get { return "local-user"; } }

        public void Authenticate(Action<bool> callback) { callback(true); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
