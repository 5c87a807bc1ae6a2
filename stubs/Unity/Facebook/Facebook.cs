// Stand-in for the parts of the Facebook SDK that src/Facebook/Unity/AccessToken.cs calls (SDK not available here):
// the LoginResult key names, Utilities.TotalSeconds and MiniJSON.Json.Serialize (written by Newtonsoft.Json).
using System;

namespace Facebook.Unity
{
	public class LoginResult
	{
		public const string PermissionsKey = "permissions";
		public const string ExpirationTimestampKey = "expiration_timestamp";
		public const string AccessTokenKey = "access_token";
		public const string UserIdKey = "user_id";
	}

	public static class Utilities
	{
		// Whole seconds from the Unix epoch.
		public static long TotalSeconds(DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj); }
	}
}
