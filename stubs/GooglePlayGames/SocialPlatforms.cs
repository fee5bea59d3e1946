// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active
// platform and its local user. Google Play Games sets the active platform when activated.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static Social()
        {
            EngineLoop.OnReset += () => Active = null;
        }

        /// <summary>
        /// Null until a platform is activated; cleared on EngineLoop.Reset.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
    }
}
