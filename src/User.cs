/*
 * Plain account record whose fields start empty, with user_char at -1; ResetUser puts an instance
 * back to those defaults. ToString shows email and nickname but prints *** in place of the
 * password.
 */
using UnityEngine;
public class User {

    public string user_email = string.Empty;
    public string user_password = string.Empty;
    public string user_nickname = string.Empty;
    public int user_char = -1;

    public User() { }
    
    public User(string email, string password, string nickname, int user)
    {
        this.user_email = email;
        this.user_password = password;
        this.user_nickname = nickname;
        this.user_char = user;

    }
    public void ResetUser()
    {
        this.user_email = string.Empty;
        this.user_password = string.Empty;
        this.user_nickname = string.Empty;
        this.user_char = -1;
    
    }

    public override string ToString()
    {
        return "[USER] user_email=" + user_email + " / user_password=***" + " / user_nickname=" + user_nickname;
    }
}
