// Stand-in for UnityEngine's Social API (kept with the Google Play Games stand-in since only that sign-in uses it):
// Active is the platform PlayGamesPlatform.Activate set; localUser.Authenticate answers success.
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static object Active { get; set; }

		public static readonly LocalUser localUser = new LocalUser();

		public class LocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				UnityHost.Engine.Records.Add("google sign-in");
				callback(true);
			}
		}
	}
}
