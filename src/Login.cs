/*
 * Drives the title screen's three login flows: email login over HTTP, a nickname login that picks
 * a socket server, and a guest login that fetches a generated nickname. Each flow ends by
 * activating the SocketIO object, waiting for its connect flag, then asking MainAnimationCtrl to
 * change scene. The string res is the shared completion marker: flows clear it before connecting,
 * completion or a nickname-check reply fills it, and LoginNetworkCheck shows a server error if it
 * is still empty after 15 seconds. CommonServerMgr.instance.serverType, 0 or 1, picks which panel,
 * loading image and button each step touches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CommonClasses;
using System.Text.RegularExpressions;
using Lean.Localization;
public class Login : MonoBehaviour
{
    public GameObject SocketIO;
    public GameObject localLoginPnl;
    public GameObject onlineLoginPnl;
    public GameObject inputnickPnl;
    public MainButtonManager buttonManager;
    public MainErrorManager errorMassege;

    public InputField inEmail;
    public InputField inPW;
    public InputField inIp;

    public GameObject loading;
    public GameObject complete;

    public GameObject localloading;
    public GameObject localcomplete;

    /// <summary>
    /// Empty means an attempt is still pending; CompleteSceneChange writes "complete",
    /// CompleteLocalLogin and FailGusetLogin write "guest", and the nickname-check handlers write
    /// the server's res value.
    /// </summary>
    private string res;

    #region Server err type
    /// <summary>
    /// Result codes read from the reply's code field; only -2, 1 and 0 have their own case in
    /// corSendToLoginData, and the other constants fall to its default branch.
    /// </summary>
    private const int ERROR_INPUTDATAVERIFICATION = -2;
    private const int ERROR_DATABASE = -1;
    private const int ERROR_IDPW = 1;
    private const int ERROR_EMAILCONFIRM = 2;
    private const int ERROR_DECRYPTION = 3;
    private const int ERROR_DISABLE = 4;
    private const int SUCCESS = 0;
    #endregion

    public GameObject selectLogin;
    public GameObject selectServerPnl;
    /// <summary>
    /// Nickname field remembered by OfflineLoginUser so SelectServer can pass it to
    /// GuestLoginComplete, which clears it when the name is rejected.
    /// </summary>
    private InputField innickfield;
    //타이틀 로고.
    public Image[] localLoginTitle;
    public Image[] loginTitle;

    /// <summary>
    /// Clears both fields, then refills them from saved credentials only when the auto-login flag
    /// and both saved values exist; the filled fields are what MainAnimationCtrl.whenSceneStart
    /// checks before pressing the login button itself.
    /// </summary>
    private void Awake()
    {
        inEmail.text = string.Empty;
        inPW.text = string.Empty;
        res = string.Empty;

        if (PlayerPrefs.HasKey("autoLogin"))
        {
            // The toggle turns on whenever the flag key exists, but with either credential missing
            // the fields stay empty and no automatic login fires.
            buttonManager.tglAutoLogin.isOn = true;
            if (PlayerPrefs.HasKey("autoID") && PlayerPrefs.HasKey("autoPW"))
            {
                inEmail.text = PlayerPrefs.GetString("autoID");
                inPW.text = PlayerPrefs.GetString("autoPW");
                selectLogin.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Used by login() once the email passes validation, keeping the login controls off while
    /// corSendToLoginData runs; the button manager's coroutines are stopped first.
    /// </summary>
    private void enableFalseLoginUI()
    {
        buttonManager.StopAllCoroutines();
        buttonManager.enableLoginUI(false);
    }
    /// <summary>
    /// Toggles serverType between 0 and 1 and shows the matching panel: 0 becomes 1 with the local
    /// panel shown, 1 becomes 0 with the online panel shown, and any other value changes nothing.
    /// Calling it twice returns to the starting panel, which offLocalLogin relies on after
    /// GuestLogin.
    /// </summary>
    public void SettingServer()
    {
        switch (CommonServerMgr.instance.serverType)
        {
            case 0:
                CommonServerMgr.instance.serverType = 1;
                onlineLoginPnl.SetActive(false);
                localLoginPnl.SetActive(true);
                break;
            case 1:
                CommonServerMgr.instance.serverType = 0;
                localLoginPnl.SetActive(false);
                onlineLoginPnl.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// Watchdog started with each connection attempt: after 15 seconds, if res is still empty, both
    /// title logos return, both loading images hide and ServerErr is shown; a non-empty res means a
    /// flow already answered, so nothing happens.
    /// </summary>
    IEnumerator LoginNetworkCheck()
    {
        yield return new WaitForSeconds(15f);
        if (res.Equals(string.Empty))
        {
            OnLoginTitle(true);
            OnLocalLoginTitle(true);
            loading.SetActive(false);
            localloading.SetActive(false);
            errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("ServerErr"), 4); //Could not Connect server\n(15s)
        }
        else
            yield break;
    }
    /// <summary>
    /// Called with the chosen server index after OfflineLoginUser opens the server panel. With
    /// serverType 0 the nickname stored on the socket component is taken as final and the scene
    /// change only waits for the connection; with 1 the nickname-check handlers decide.
    /// </summary>
    public void SelectServer(int serv)
    {
        SocketIO.GetComponent<SocketIOComponent>().connectServerNumber = serv;
        res = string.Empty;
        SocketIO.SetActive(true);
        switch (CommonServerMgr.instance.serverType)
        {
            case 0:
                GamePlayer.instance.user.user_nickname = SocketIO.GetComponent<SocketIOComponent>().nickname;
                NicknameViewer.instance.setNickname(GamePlayer.instance.user.user_nickname);
                StartCoroutine(CompleteSceneChange());
                break;
            case 1:
                GuestLoginComplete(SocketIO.GetComponent<SocketIOComponent>().connectServerNumber,innickfield);
                break;
        }
        // Started after the per-type branch, so the 15-second watchdog covers both the direct
        // connection and the nickname check; res was cleared above for it.
        StartCoroutine(LoginNetworkCheck());
        selectServerPnl.SetActive(false);
    }

    //로그인 버튼 onClick 이벤트 메소드.
    public void login()
    {
        string email = inEmail.text;
        string pw = inPW.text;

        // A matching test marker in the email field skips validation and the server request:
        // credentials are saved if auto-login is ticked, and the panel is toggled through
        // SettingServer instead.
        if (email.Trim().Equals("#test#"))
        {
            if(buttonManager.tglAutoLogin.isOn)
            {
                PlayerPrefs.SetString("autoLogin", "on");
                PlayerPrefs.SetString("autoID", email);
                PlayerPrefs.SetString("autoPW", pw);
            }
            SettingServer();
            return;
        }

        // Only addresses that pass RegexUtilities.IsValidEmail reach the server; others show
        // AgainEmail and leave the login controls enabled.
        if (!RegexUtilities.IsValidEmail(email))
        {
            errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("AgainEmail"), 0);
            Debug.Log("[Send Error] 잘못된 이메일 형식.");
            return;    //로그인 처리 멈추고 여기서 에러처리.("@두번 이상 사용등)
        }

        enableFalseLoginUI();
        StartCoroutine(corSendToLoginData(email, pw));
    }

    IEnumerator corSendToLoginData(string email, string pw)
    {
        OnLoginTitle(false);
        loading.SetActive(true);
        Debug.Log("[Send To login] Email : " + email);
        yield return new WaitForEndOfFrame();
        WWWForm form = new WWWForm();
        form.AddField("id", email);
        form.AddField("pw", pw);

        WWW www = new WWW("https://login-server.example/login", form);


        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Server Connected] " + www.text);
            // The reply is parsed into a JSONObject and serialized back before the Common helpers
            // read code, nick and type from that text.
            JSONObject json = new JSONObject(www.text);
            int code = Common.JsonToInt(json.ToString(), "code");
            string nick = Common.JsonToString(json.ToString(), "nick");
            int type = Common.JsonToInt(json.ToString(), "type");
           
            switch (code)
            {
                case ERROR_INPUTDATAVERIFICATION:
                    OnLoginTitle(true);
                    loading.SetActive(false);
                    errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("InputValueFail"), 0);
                    break;
                case ERROR_IDPW:
                    OnLoginTitle(true);
                    loading.SetActive(false);
                    errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("IdpwdErr"), 0);                    
                    Debug.Log(ERROR_IDPW + "아이디 / 비밀번호 오류");
                    break;
                // Code 6 has no named constant; it shows the OverlapLogin message.
                case 6:
                    OnLoginTitle(true);
                    loading.SetActive(false);
                    errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("OverlapLogin"), 0); 
                    break;
                case SUCCESS:
                    Debug.Log(SUCCESS + "성공");
                    TryLogin(email, pw, nick, type);
                    break;
                // Any code without its own case, such as ERROR_DATABASE or ERROR_DISABLE, shows
                // the same InputValueFail message as -2.
                default:
                    OnLoginTitle(true);
                    loading.SetActive(false);
                    errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("InputValueFail"), 0);
                    break;
            }
            yield break;
        }
        else
        {
            OnLoginTitle(true);
            loading.SetActive(false);
            errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("ServerErr"), 0);
            Debug.Log("[Server ERROR] " + www.error); //Server internal error.
            yield break;
        }
    }

    /// <summary>
    /// Runs after a successful reply. It saves or deletes the three auto-login keys according to
    /// the toggle, then branches on type: 0 opens the nickname panel prefilled from the server's
    /// nick, and any other type finishes the login at once.
    /// </summary>
    private void TryLogin(string email, string pw, string nick, int type)
    {

        if (buttonManager.tglAutoLogin.isOn)
        {
            PlayerPrefs.SetString("autoLogin", "on");
            PlayerPrefs.SetString("autoID", email);
            PlayerPrefs.SetString("autoPW", pw);
        }
        else
        {
            // Each key is removed only if present, so an unticked toggle also drops credentials
            // saved in an earlier session.
            if (PlayerPrefs.HasKey("autoLogin"))
                PlayerPrefs.DeleteKey("autoLogin");
            if (PlayerPrefs.HasKey("autoID"))
                PlayerPrefs.DeleteKey("autoID");
            if (PlayerPrefs.HasKey("autoPW"))
                PlayerPrefs.DeleteKey("autoPW");
        }

        if (type == 0)
        {
            inputnickPnl.SetActive(true);
            GamePlayer.instance.user.user_email = email;
            // Only the text before the first '#' is prefilled: a nick of "abc#123" gives "abc",
            // and a nick with no '#' is used whole.
            string[] nickParts = Regex.Split(nick, "#");

            inputnickPnl.GetComponentInChildren<InputField>().text = nickParts[0];

            // Only this branch stores the type on CommonServerMgr.
            CommonServerMgr.instance.type = type;
        }
        else
        {

            GamePlayer.instance.user.user_email = email;
            onSuccessLogin(nick);
        }
    }

    /// <summary>
    /// Last step of email login: records the nickname, connects the socket to server 0, clears res
    /// and starts both the connection wait and the watchdog; CompleteSceneChange fills res once
    /// connected, which makes the watchdog stand down.
    /// </summary>
    private void onSuccessLogin(string nick)

    {
        Debug.Log("[Login Success] Welcome, " + nick + ".");
        GamePlayer.instance.user.user_nickname = nick;
        NicknameViewer.instance.setNickname(GamePlayer.instance.user.user_nickname);
        SocketIO.GetComponent<SocketIOComponent>().connectServerNumber = 0;
        SocketIO.SetActive(true);
        res = string.Empty;
        StartCoroutine(CompleteSceneChange());
        StartCoroutine(LoginNetworkCheck());
    }
    /// <summary>
    /// Polls each frame until the socket reports connect, marks res so the watchdog stays silent,
    /// swaps loading for the complete image and after 0.6 seconds asks MainAnimationCtrl to close
    /// the login panel and load the room scene.
    /// </summary>
    IEnumerator CompleteSceneChange()
    {
        yield return new WaitUntil(delegate
        {
            return SocketIO.GetComponent<SocketIOComponent>().connect == true;
        });
        res = "complete";
        loading.SetActive(false);
        complete.SetActive(true);
        yield return new WaitForSeconds(0.6f);
        MainAnimationCtrl.instance.whenSceneChange();
    }
    /// <summary>
    /// Local counterpart of CompleteSceneChange, using the local images, the res value "guest" and
    /// the local panel's scene change.
    /// </summary>
    IEnumerator CompleteLocalLogin()
    {
        yield return new WaitUntil(delegate
         {
             return SocketIO.GetComponent<SocketIOComponent>().connect == true;
         });
        res = "guest";
        localcomplete.SetActive(true);
        localloading.SetActive(false);
        yield return new WaitForSeconds(0.6f);
        MainAnimationCtrl.instance.whenLocalSceneChange();
    }
    /// <summary>
    /// Wipes all saved auto-login data, then toggles serverType back through SettingServer;
    /// FailGusetLogin uses this to undo the toggle GuestLogin made.
    /// </summary>
    public void offLocalLogin()
    {
        if (PlayerPrefs.HasKey("autoLogin"))
            PlayerPrefs.DeleteKey("autoLogin");
        if (PlayerPrefs.HasKey("autoID"))
            PlayerPrefs.DeleteKey("autoID");
        if (PlayerPrefs.HasKey("autoPW"))
            PlayerPrefs.DeleteKey("autoPW");
        SettingServer();
    }
    /// <summary>
    /// Nickname handler for both panels. StopAllCoroutines cancels any watchdog or wait left from
    /// an earlier attempt. An empty or invalid name re-enables the button for the current
    /// serverType and stops there; a valid one is stored on the socket component, the logos give
    /// way to the loading image and the server selection panel opens for SelectServer.
    /// </summary>
    public void OfflineLoginUser(GameObject inNick)
    {
        StopAllCoroutines();
        string nick = inNick.GetComponent<InputField>().text.Trim();
        const int downlen = 1;
        const int uplen = 8;

        // Trimmed empty input returns with no message, only making the button usable again.
        if (nick.Equals(string.Empty))
        {
            switch (CommonServerMgr.instance.serverType)
            {
                case 0:
                    buttonManager.inputNickButton.interactable = true;
                    break;
                case 1:
                    buttonManager.btnOfflineLogin.interactable = true;
                    break;
            }
            return;
        }

        // Valid names are 1 to 8 characters of Latin letters, digits, whitespace or Hangul:
        // "abc_1" fails on the underscore and "abcdefghi" on its 9 characters, and either clears
        // the field.
        if (!nick.HasNoSpecial() || !nick.IsAround(downlen, uplen))
        {
            inNick.GetComponent<InputField>().text = string.Empty;
            errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("NotNick"), 2); //"Nickname can be used up to 8 characters \nwith English, Korean, and number\n without special characters."
            switch (CommonServerMgr.instance.serverType)
            {
                case 0:
                    buttonManager.inputNickButton.interactable = true;
                    break;
                case 1:
                    buttonManager.btnOfflineLogin.interactable = true;
                    break;
            }
            return;
        }
        // Only serverType 1 overrides the socket URL; type 0 keeps the URL the component already
        // has.
        if (CommonServerMgr.instance.serverType == 1)
            SocketIO.GetComponent<SocketIOComponent>().URL = "https://local-server.example";
        SocketIO.GetComponent<SocketIOComponent>().nickname = nick;
        OnLoginTitle(false);
        OnLocalLoginTitle(false);
        switch (CommonServerMgr.instance.serverType)
        {
            case 0:
                loading.SetActive(true);
                break;
            case 1:
                localloading.SetActive(true);
                break;
        }
        // Kept for SelectServer, which runs later when a server button is pressed.
        innickfield = inNick.GetComponent<InputField>();
        selectServerPnl.SetActive(true);
    }
    /// <summary>
    /// Registers handlers for two socket events, NickCheckResult and nick_check_result, that run
    /// the same logic on the reply's res field: "0" accepts the nickname stored on the socket
    /// component and starts the completion coroutine for the current serverType, "1" restores the
    /// UI, shows OverlapNick and clears nickInput. Any other non-empty value only fills res, which
    /// silences the watchdog.
    /// </summary>
    public void GuestLoginComplete(int ser, InputField nickInput)
    {
        SocketIO.GetComponent<SocketIOComponent>().socket.On("NickCheckResult", (string obj) =>
        {
            string result = Common.JsonToString(obj, "res");
            // Stored before the checks, so any reply counts as an answer for LoginNetworkCheck.
            res = result;
            if (result.Equals("0"))  //Nickname vaild
            {
                GamePlayer.instance.user.user_nickname = SocketIO.GetComponent<SocketIOComponent>().nickname;
                NicknameViewer.instance.setNickname(GamePlayer.instance.user.user_nickname);
                switch (CommonServerMgr.instance.serverType)
                {
                    case 0:
                        complete.SetActive(true);
                        StartCoroutine(CompleteSceneChange());
                        break;
                    case 1:
                        localcomplete.SetActive(true);
                        StartCoroutine(CompleteLocalLogin());
                        break;
                }
            }
            else if (result.Equals("1"))  //Nickname invalid
            {
                switch (CommonServerMgr.instance.serverType)
                {
                    case 0:
                        buttonManager.inputNickButton.interactable = true;
                        break;
                    case 1:
                        buttonManager.btnOfflineLogin.interactable = true;
                        break;
                }
                OnLoginTitle(true);
                OnLocalLoginTitle(true);
                loading.SetActive(false);
                localloading.SetActive(false);
                errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("OverlapNick"), 2); //This Nickname is already used, please change it.
                nickInput.text = string.Empty;
            }
        });

        SocketIO.GetComponent<SocketIOComponent>().socket.On("nick_check_result", (string obj) =>
        {
            string result = Common.JsonToString(obj, "res");
            res = result;
            if (result.Equals("0"))  //Nickname vaild
            {
                GamePlayer.instance.user.user_nickname = SocketIO.GetComponent<SocketIOComponent>().nickname;
                NicknameViewer.instance.setNickname(GamePlayer.instance.user.user_nickname);
                switch (CommonServerMgr.instance.serverType)
                {
                    case 0:
                        complete.SetActive(true);
                        StartCoroutine(CompleteSceneChange());
                        break;
                    case 1:
                        localcomplete.SetActive(true);
                        StartCoroutine(CompleteLocalLogin());
                        break;
                }
            }
            else if (result.Equals("1"))  //Nickname invalid
            {
                switch (CommonServerMgr.instance.serverType)
                {
                    case 0:
                        buttonManager.inputNickButton.interactable = true;
                        break;
                    case 1:
                        buttonManager.btnOfflineLogin.interactable = true;
                        break;
                }
                OnLoginTitle(true);
                OnLocalLoginTitle(true);
                loading.SetActive(false);
                localloading.SetActive(false);
                errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("OverlapNick"), 2); //This Nickname is already used, please change it.
                nickInput.text = string.Empty;
            }
        });
    }


    /// <summary>
    /// Toggles the panel with SettingServer, clears res and starts the 15-second watchdog together
    /// with the nickname request.
    /// </summary>
    public void GuestLogin()
    {
        SettingServer();
        res = string.Empty;
        StartCoroutine(LoginNetworkCheck());
        StartCoroutine(corSendToGuestLogin());
    }

    /// <summary>
    /// Takes the nickname issued by the server, connects the socket to server 0 and lets
    /// CompleteLocalLogin wait for the connection before changing scene.
    /// </summary>
    public void SuccessGusetLogin(string guestNick)
    {

        SocketIO.GetComponent<SocketIOComponent>().connectServerNumber = 0;
        SocketIO.SetActive(true);
        GamePlayer.instance.user.user_nickname = guestNick;
        NicknameViewer.instance.setNickname(GamePlayer.instance.user.user_nickname);

        StartCoroutine(CompleteLocalLogin());
    }

    /// <summary>
    /// Undoes a failed guest attempt: res is filled and StopAllCoroutines cancels the watchdog, the
    /// login selection and local logo return, and offLocalLogin clears saved credentials and
    /// toggles serverType back.
    /// </summary>
    public void FailGusetLogin()
    {
        res = "guest";
        StopAllCoroutines();
        selectLogin.SetActive(true);
        OnLocalLoginTitle(true);
        localloading.SetActive(false);
        offLocalLogin();
    }


    /// <summary>
    /// Requests a generated nickname with a plain GET; on success the reply's nick goes to
    /// SuccessGusetLogin, and on a transport error FailGusetLogin runs before ServerErr is shown.
    /// </summary>
    IEnumerator corSendToGuestLogin()
    {
        OnLocalLoginTitle(false);
        localloading.SetActive(true);
        Debug.Log("[Send To Guest Login]");
        yield return new WaitForEndOfFrame();

        WWW www = new WWW("https://login-server.example/get_nickname");


        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Server Connected] " + www.text);
            JSONObject json = new JSONObject(www.text);
            SuccessGusetLogin(Common.JsonToString(json.ToString(), "nick"));
            Debug.Log(SUCCESS + "성공");
            yield break;
        }
        else
        {
            FailGusetLogin();
            errorMassege.onErrorMessage(LeanLocalization.GetTranslationText("ServerErr"), 0);
            Debug.Log("[Server ERROR] " + www.error); //Server internal error.
            yield break;
        }
    }
    /// <summary>
    /// Switches every image in loginTitle; false while a request runs, true whenever the user can
    /// try again.
    /// </summary>
    public void OnLoginTitle(bool loti)
    {
        for (int i = 0; i < loginTitle.Length; i++)
        {
            loginTitle[i].enabled = loti;
        }
    }
    public void OnLocalLoginTitle(bool localloti)
    {
        for (int i = 0; i < localLoginTitle.Length; i++)
        {
            localLoginTitle[i].enabled = localloti;
        }
    }
}
