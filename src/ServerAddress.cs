/// <summary>
/// Holds the base address and path names of the account endpoints. The two helpers join base, path
/// and an id query, and the second overload adds a code query; for example, PWReset_Code with id x
/// and code 1 ends in lostverify?id=x&amp;code=1.
/// </summary>
public static class ServerAddress {
    public const string URL = "https://service.example/";
    public const string Regist = "register";
    public const string Login = "login";
    public const string PWReset_Mail = "lost";
    public const string PWReset_Code = "lostverify";
    public const string PWReset_Change = "changepw";

    public static string combinePWResetURI(string uri, string id) {
        return URL + uri + "?id=" + id;
    }

    public static string combinePWResetURI(string uri, string id, string code) {
        return URL + uri + "?id=" + id + "&code=" + code;
    }
}
