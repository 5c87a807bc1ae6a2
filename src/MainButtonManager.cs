/*
 * Wires the login screen's buttons to their handlers and locks or unlocks the login form. Awake
 * builds the click delegates and Start attaches them, so every delegate exists before any listener
 * is added. A login click locks the form for one second through a coroutine while the Login
 * component does the work. The sign-up and password-reset buttons switch on a canvas by index and
 * start its entry animation. enableLoginUI is public because the error manager also calls it, to
 * unlock the form after a login error is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainButtonManager : MonoBehaviour {

    public GameObject[] canvases;
    /// <summary>
    /// Indices into canvases, so the inspector array must list the login, sign-up and reset
    /// canvases in this order.
    /// </summary>
    const int CANVAS_LOGIN = 0;
    const int CANVAS_SIGNUP = 1;
    const int CANVAS_PWRESET = 2;

    public Login loginMgr;

    public Button btnLogin;
    public Button btnSignUpWindow;
    public Button btnPWResetWindow;
    public Button inputNickButton;
    public Button btnOfflineLogin;

    public Toggle tglAutoLogin;

    private UnityAction onClickedLogin;
    private UnityAction onClickedSignUpWindow;
    private UnityAction onClickedPWResetWindow;

    // Use this for initialization

    private void Awake()
    {
        onClickedLogin = new UnityAction(onClickLoginButton);
        onClickedSignUpWindow = new UnityAction(popupSignUpWindow);
        onClickedPWResetWindow = new UnityAction(popupPWResetWindow);
    }

    void Start () {
        CommonServerMgr.instance.isOn = true;
        btnLogin.onClick.AddListener(onClickedLogin);
        btnSignUpWindow.onClick.AddListener(onClickedSignUpWindow);
        btnPWResetWindow.onClick.AddListener(onClickedPWResetWindow);
    }

    public void onClickLoginButton()
    {
        // StartCoroutine runs ClickCoolTime up to its first yield at once, so the form is locked
        // before login() runs and unlocked one second later whatever the login outcome.
        StartCoroutine(ClickCoolTime());
        loginMgr.login();
    }

    //오프라인 로그인 버튼
    public void OnClickOfflineLoginButton(GameObject nick) {
        // serverType 0 locks the nickname button and 1 locks the offline login button; any other
        // value locks neither, and the offline login still goes ahead.
        if (CommonServerMgr.instance.serverType == 0) {
            inputNickButton.interactable = false;
        }
        else if(CommonServerMgr.instance.serverType == 1) {
            btnOfflineLogin.interactable = false;
        }
        loginMgr.OfflineLoginUser(nick);
    }

    //sysUI_A
    private void popupSignUpWindow()
    {
        canvases[CANVAS_SIGNUP].SetActive(true);

        MainAnimationCtrl.instance.onSignupPnlAni();
    }


    //sysUI_B
    private void popupPWResetWindow()
    {
        canvases[CANVAS_PWRESET].SetActive(true);

        MainAnimationCtrl.instance.onPwResetPnlAni();
    }

    IEnumerator ClickCoolTime()
    {
        enableLoginUI(false);
        yield return new WaitForSeconds(1f);
        enableLoginUI(true);
    }

    public void enableLoginUI(bool tf)
    {
        loginMgr.inEmail.enabled = tf;
        loginMgr.inPW.enabled = tf;
        btnLogin.interactable = tf;

        // While locked, the button uses a colour-tint transition; it goes back to its animation
        // transition when unlocked.
        if(tf == true)
            btnLogin.transition = Selectable.Transition.Animation;
        else
            btnLogin.transition = Selectable.Transition.ColorTint;

        btnSignUpWindow.interactable = tf;
        btnPWResetWindow.interactable = tf;
    }
}
