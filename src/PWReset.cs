/*
 * Drives a three-step password reset: email, emailed code, then new password. Each step has a
 * panel in turns and matching entries in inputs and btns, indexed by EMAILINPUT, CODEINPUT and
 * PWRESET. Each button checks its input locally, then runs a coroutine that sends a request and
 * reads an integer "code" from the JSON reply. It then either moves to the next panel or shows an
 * error through MainErrorManager with type 2. The address stored in step one is reused for the
 * code check and the password change, so the steps must run in order. Each coroutine hides the
 * title images and shows loading while it waits. It restores both on every outcome except a
 * successful password change, where complete stays visible until cancel closes the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PWReset : MonoBehaviour {

    public GameObject pwresetCanvas;
    public GameObject[] turns;
    public InputField[] inputs;
    public Button[] btns;

    /// <summary>
    /// Shared indices for turns, inputs, btns and onClicked, so each of those arrays needs at least
    /// three entries in this order.
    /// </summary>
    const int EMAILINPUT = 0;
    const int CODEINPUT = 1;
    const int PWRESET = 2;

    /// <summary>
    /// Reply codes for each request; a value can mean different things per request (1 is a wrong
    /// code for the check but an unknown id for the change). A value with no case of its own goes
    /// to its switch's default branch.
    /// </summary>
    const int ERROR_MAIL_DATAVERIFICATION = -2;
    const int ERROR_MAIL_DATABASE = -1;
    const int ERROR_MAIL_SENDMAIL = 2;
    const int SUCCESS_MAIL = 0;

    const int ERROR_CODE_DATAVERIFICATION = -2;
    const int ERROR_CODE_DATABASE = -1;
    const int ERROR_CODE_DIFFERENTCODE = 1;
    const int SUCCESS_CODE = 0;

    const int ERROR_CHANGE_DATAVERIFICATION = -2;
    const int ERROR_CHANGE_DATABASE = -1;
    const int ERROR_CHANGE_NOID = 1;
    const int SUCCESS_CHANGE = 0;



    public Button btnCancel;

    UnityAction onClickedCancel;

    public MainErrorManager errorM;

    [SerializeField]
    string email = string.Empty;
    UnityAction[] onClicked = new UnityAction[3];

    public GameObject loading;
    public GameObject complete;

    //'pw title'
    public Image[] pwTitle;

    // Mail will be sent.
    string setMail
    {
        set
        {
            email = value;
        }
    }

    // Mail was sent.
    string getMail
    {
        get
        {
            return email;
        }
    }

    /// <summary>
    /// Each time the canvas is activated it starts again on the email panel; the fields are cleared
    /// only by cancel.
    /// </summary>
    void OnEnable()
    {
        nextTurn(EMAILINPUT);
    }

    private void Awake()
    {
        onClickedCancel = new UnityAction(cancel);
        onClicked[EMAILINPUT] = new UnityAction(sendEmail);
        onClicked[CODEINPUT] = new UnityAction(sendCode);
        onClicked[PWRESET] = new UnityAction(sendPW);
    }

    void Start () {
        btnCancel.onClick.AddListener(onClickedCancel);
        btns[EMAILINPUT].onClick.AddListener(onClicked[EMAILINPUT]);
        btns[CODEINPUT].onClick.AddListener(onClicked[CODEINPUT]);
        btns[PWRESET].onClick.AddListener(onClicked[PWRESET]);
        // Clears the fields and shows the email panel at start; the close animation runs only if
        // the canvas is already active.
        cancel();
    }

    void sendEmail()
    {
        // Stored before validation, so an invalid address still replaces the one kept from an
        // earlier attempt.
        setMail = inputs[EMAILINPUT].text;


        if (!RegexUtilities.IsValidEmail(getMail))
        {
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("AgainEmail"), 2);
            Debug.Log("[Send Error] 잘못된 이메일 형식.");

            return;
        }

        StartCoroutine(corSendEmail(getMail));
    }

    IEnumerator corSendEmail(string sendMail)
    {
        OnPwTitle(false);

        loading.SetActive(true);
        Debug.Log("[Send To lost] Email : " + sendMail);

        string uri = ServerAddress.combinePWResetURI("lost", sendMail);
        Debug.Log(uri);

        // The request starts only after the current frame ends, so the changes just made to
        // loading and the titles are drawn before waiting on the network.
        yield return new WaitForEndOfFrame();

        WWW www = new WWW(uri);
        yield return www;

        // An empty error means the HTTP request went through; the server's own result is then read
        // from the "code" field.
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Server Connected] " + www.text);
           
            JSONObject jObj = new JSONObject(www.text);
            int errcode = CommonClasses.Common.JsonToInt(jObj.ToString(), "code");
            switch (errcode)
            {
                case ERROR_MAIL_SENDMAIL:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("FailSendEmail"), 2);
                    Debug.Log(ERROR_MAIL_SENDMAIL + " 메일 발송 실패");
                    break;

                case SUCCESS_MAIL:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    Debug.Log(SUCCESS_MAIL + " 성공");
                    onSuccessMail(sendMail);
                    break;


                // Unknown codes are handled the same as a failed send.
                default:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("FailSendEmail"), 2);
                    Debug.Log(ERROR_MAIL_SENDMAIL + " 메일 발송 실패");
                    break;
            }
        }
        else
        {
            OnPwTitle(true);
            loading.SetActive(false);
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("ServerErr"), 2);
            Debug.Log("[Server ERROR] " + www.error);
        }
    }

    // Email sent successfully.
    void onSuccessMail(string value)
    {
        // Stores the same address sendEmail already set, then shows the code panel.
        setMail = value;
        nextTurn(CODEINPUT);
    }

    void sendCode()
    {
        string vericode = inputs[CODEINPUT].text;

        if (!RegexUtilities.IsAround(vericode, 4, 4))
        {
            // A failed local check shows the error without any request being sent.
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("NotCode"), 2);
            Debug.Log("[Send Error] 잘못된 코드.");

            return;
        }
        
        StartCoroutine(corSendCode(vericode));
    }

    IEnumerator corSendCode(string vericode)
    {
        OnPwTitle(false);
        loading.SetActive(true);
        Debug.Log("[Send To lostverify] Code : " + vericode);

        // The code is checked against the stored address, so editing the email field after step
        // one does not change which account is used.
        string uri = ServerAddress.combinePWResetURI("lostverify", getMail, vericode);

        yield return new WaitForEndOfFrame();


        WWW www = new WWW(uri);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Server Connected] " + www.text);

            JSONObject jObj = new JSONObject(www.text);
            int errcode = CommonClasses.Common.JsonToInt(jObj.ToString(), "code");

            switch (errcode)
            {
                case ERROR_CODE_DATAVERIFICATION:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("CodeValueFail"), 2);
                    Debug.Log(ERROR_CODE_DATAVERIFICATION + " 코드 입력값 검증 X");
                    break;
                case ERROR_CODE_DIFFERENTCODE:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("IncorrectCode"), 2);
                    Debug.Log(ERROR_CODE_DIFFERENTCODE + " 코드가 다름");
                    break;


                case SUCCESS_CODE:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    Debug.Log(SUCCESS_CODE + " 성공");
                    onSuccessCode();
                    break;

                default:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("CodeValueFail"), 2);
                    Debug.Log(ERROR_CODE_DATAVERIFICATION + " 코드 입력값 검증 X");
                    break;
            }
        }
        else
        {
            OnPwTitle(true);
            loading.SetActive(false);
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("ServerErr"), 2);
            Debug.Log("[Server ERROR] " + www.error);
        }
    }

    void onSuccessCode()
    {
        nextTurn(PWRESET);
    }

    void sendPW()
    {
        string pw = inputs[PWRESET].text;

        if (!RegexUtilities.IsAround(pw, 4, 20))
        {
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("AgainPwd"), 2);
            Debug.Log("[Send Error] 잘못된 비밀번호 자릿수");

            return;
        }

        StartCoroutine(corSendPW(pw));
    }

    IEnumerator corSendPW(string pw)
    {
        OnPwTitle(false);
        loading.SetActive(true);
        Debug.Log("[Send To changepw]");

        string uri = "https://service.example/changepw";
        yield return new WaitForEndOfFrame();

        // This step posts the stored email and the new password as form fields, while the first
        // two steps build a GET address through ServerAddress.
        WWWForm form = new WWWForm();
        form.AddField("id", getMail);
        form.AddField("pw", pw);
        WWW www = new WWW(uri, form);    // Send to data server.
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Server Connected] " + www.text);

            JSONObject jObj = new JSONObject(www.text);
            int errcode = CommonClasses.Common.JsonToInt(jObj.ToString(), "code");

            switch (errcode)
            {
                case ERROR_CHANGE_NOID:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("Nullid"), 2);
                    Debug.Log(ERROR_CHANGE_NOID + " 아이디 X");
                    break;
                case SUCCESS_CHANGE:
                    loading.SetActive(false);
                    complete.SetActive(true);
                    Debug.Log(SUCCESS_CHANGE + " 성공");
                    // Invoke calls onSuccessPW by name after 0.6 seconds, so renaming that method
                    // breaks the call without a compile error. The delay keeps complete visible
                    // before cancel closes the canvas.
                    Invoke("onSuccessPW",0.6f);
                    break;
                default:
                    OnPwTitle(true);
                    loading.SetActive(false);
                    errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("AgainPwd"), 2);
                    Debug.Log(ERROR_CHANGE_DATAVERIFICATION + " 비밀번호 입력값 검증 X");
                    break;
            }
        }
        else
        {
            OnPwTitle(true);
            loading.SetActive(false);
            errorM.onErrorMessage(Lean.Localization.LeanLocalization.GetTranslationText("ServerErr"), 2);
            Debug.Log("[Server ERROR] " + www.error);
        }
    }

    void onSuccessPW()
    {
        cancel();
    }

    /// <summary>
    /// Fields and panel are reset before the close animation, so the form is already in its first
    /// state when it is next opened. The callback hides complete and the canvas and turns the
    /// titles back on.
    /// </summary>
    void cancel()
    {
        InitList();
        nextTurn(EMAILINPUT);

        if (pwresetCanvas.activeSelf)
        {

            System.Action a = delegate ()
            {
                complete.SetActive(false);
                pwresetCanvas.SetActive(false);
                OnPwTitle(true);
            };

            MainAnimationCtrl.instance.offPwResetPnlAni(a);
        }
    }

    bool nextTurn(int t)
    {
        // A null entry ends the loop and returns false: panels before it are already hidden and no
        // panel is shown.
        for (int i = 0; i < turns.Length; i++)
        {
            if (turns[i] == null)
            {
                return false;
            }

            turns[i].SetActive(false);
        }

        turns[t].SetActive(true);

        return true;
    }

    bool InitList()
    {
        Debug.Log("PWReset InputFields are initialized.");
        // Clears one input per panel and empties the stored email, so a later code check cannot
        // reuse an old address.
        for (int i = 0; i < turns.Length; i++)
        {
            if (turns[i] == null)
            {
                return false;
            }
            inputs[i].text = string.Empty;
            setMail = string.Empty;
        }

        return true;
    }

    public void OnPwTitle(bool pwti) {
        // Toggles only whether each title Image is drawn; the GameObjects stay active.
        for(int i=0;i<pwTitle.Length;i++)
            pwTitle[i].enabled = pwti;
    }    
}
