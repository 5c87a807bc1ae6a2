// Stand-in for the Google Play Games plug-in's PlayGamesPlatform and PlayGamesClientConfiguration (plug-in not
// available here): nothing is contacted; activating makes it Social.Active, whose sign-in answers success.
namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		static PlayGamesPlatform instance;

		public static void InitializeInstance(PlayGamesClientConfiguration config) { instance = new PlayGamesPlatform(); }

		public static PlayGamesPlatform Activate()
		{
			if (instance == null) instance = new PlayGamesPlatform();
			UnityEngine.Social.Active = instance;
			return instance;
		}

		public void SignOut() { UnityHost.Engine.Records.Add("google sign-out"); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder RequestEmail() { return this; }

			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}
