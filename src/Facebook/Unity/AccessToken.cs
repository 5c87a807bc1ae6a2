/*
 * Holds a login token with its user id, expiry time and granted permissions, and can serialize
 * them to a flat JSON object of strings. The constructor rejects an empty token string or user id,
 * an unset expiry and null permissions, and all setters are internal.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Facebook.Unity {
  /// <summary>
  /// The basic AccessToken for FB API
  /// </summary>
  public class AccessToken {
    public AccessToken(
        string tokenString,
        string userId,
        DateTime expirationTime,
        IEnumerable<string> permissions) {

      if (String.IsNullOrEmpty(tokenString))
        throw new ArgumentNullException("tokenString");
      if (String.IsNullOrEmpty(userId))
        throw new ArgumentNullException("userId");
      // DateTime.MinValue is what an unset DateTime holds, so it is treated as unassigned.
      if (expirationTime == DateTime.MinValue)
        throw new ArgumentException("Expiration time is unassigned");
      if (permissions == null)
        throw new ArgumentNullException("permissions");

      this.TokenString = tokenString;
      this.ExpirationTime = expirationTime;
      this.Permissions = permissions;
      this.UserId = userId;
    }

    public static AccessToken CurrentAccessToken {
      get;
      internal set;
    }

    public string TokenString { get; internal set; }

    public DateTime ExpirationTime { get; internal set; }

    public IEnumerable<string> Permissions { get; internal set; }

    public string UserId { get; internal set; }

    internal string ToJson() {
      var dict = new Dictionary<string, string>();

      dict[LoginResult.PermissionsKey] = string.Join(
              ",",
              this.Permissions.ToArray());
      // The expiry is stored as the number Utilities.TotalSeconds returns, turned into text,
      // because every dictionary value is a string.
      dict[LoginResult.ExpirationTimestampKey] = Utilities.TotalSeconds(this.ExpirationTime).ToString();
      dict[LoginResult.AccessTokenKey] = this.TokenString;
      dict[LoginResult.UserIdKey] = this.UserId;
      return MiniJSON.Json.Serialize(dict);
    }
  }
}
