/*
 * Sets up Google Play Games as Unity's social platform and lets UI buttons sign the local user in
 * or out.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class GoogleManager : MonoBehaviour
{
    public GameObject socialpnl;
    public GameObject nickpnl;

    public GameObject loading;
    public GameObject complete;

    private void Start()
    {
        // Builds a configuration that requests email, then initializes and activates the platform
        // so Social.localUser and Social.Active go through Play Games; GoogleLogOut casts
        // Social.Active and needs this to have run.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().RequestEmail().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate(); // 커넥션매니저 활성화
    }

    public void GoogleLogin()
    {
        // On success the social panel is swapped for the nickname panel; a failure only logs.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("successfully logged in");
                socialpnl.SetActive(false);
                nickpnl.SetActive(true);
            }
            else
                Debug.Log("failed Login : " + Social.Active);
        });
    }

    public void GoogleLogOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }
}
