// Stand-in for Unity's Social API (headless, for this project): one local user; Authenticate signs it in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public string id { get { return authenticated ? "local-user" : "0"; } }
        public string userName { get { return authenticated ? "Local User" : ""; } }
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null) callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser s_user = new LocalUser();

        static Social() { Engine.Resetting += () => s_user.authenticated = false; }

        public static ILocalUser localUser { get { return s_user; } }
    }
}
