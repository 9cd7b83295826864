// Plain stand-in for the engine's social platform API: there is no platform to sign in to, so the local user is
// never authenticated. Nothing is asked of it beyond that.
using System;

namespace UnityEngine
{
	public static class Social
	{
		static readonly SocialPlatforms.ILocalUser _localUser = new LocalUser();

		public static SocialPlatforms.ILocalUser localUser
		{
			get { return _localUser; }
		}

		class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// Only so that the namespace the game imports exists; the game uses nothing from it.
	public class GameCenterPlatform
	{
	}
}
