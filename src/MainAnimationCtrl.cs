/*
 * Coordinates the title screen's panel animations through UiAnimationEditor components. Start
 * finds the login panel's animator by name, collapses the other panels to zero scale and fades in
 * a background image; once the fade ends the login panel pops and auto-login may press the login
 * button. Other scripts use the single instance to open or close panels and, through
 * whenSceneChange or whenLocalSceneChange, to load the room scene after a panel closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainAnimationCtrl : MonoBehaviour
{
    public static MainAnimationCtrl instance = null;
    private UiAnimationEditor loginPnlAni;
    private static System.Action aca;
    private static System.Action acb;
    public UiAnimationEditor localloginPnlAni;
    public UiAnimationEditor signupPnlAni;
    public UiAnimationEditor pwresetPnlAni;
    public UiAnimationEditor mainerrorAni;
    public UiAnimationEditor quitPnlAni;
    public Image shadowbackground;
    public MainButtonManager buttonManager;
    public Login loginMgr;

    /// <summary>
    /// The first instance becomes the shared one; any later copy destroys its own GameObject at
    /// once.
    /// </summary>
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

        else if(instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        
    }


    private void Start()
    {
        // The login animator is found at runtime by its AnimName "login"; without a match
        // loginPnlAni stays null.
        var aniarray = FindObjectsOfType<UiAnimationEditor>();
        foreach (UiAnimationEditor o in aniarray)
        {
            if(o.AnimName.Equals("login"))
            {
                loginPnlAni = o;
            }
        }
        shadowbackground.color = new Color(1, 1, 1, 0f);
        loginPnlAni.transform.localScale = Vector3.zero;
        signupPnlAni.transform.localScale = Vector3.zero;
        pwresetPnlAni.transform.localScale = Vector3.zero;
        mainerrorAni.transform.localScale = Vector3.zero;
        quitPnlAni.transform.localScale = Vector3.zero;
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// After the login panel pops, presses the login button for the user only when auto-login is
    /// ticked and both fields hold text, which Login.Awake fills from saved credentials.
    /// </summary>
    private void whenSceneStart()
    {
        System.Action autoLogin = () =>
        {
            if (buttonManager.tglAutoLogin.isOn && !loginMgr.inEmail.text.Equals(string.Empty) && !loginMgr.inPW.text.Equals(string.Empty))
                buttonManager.onClickLoginButton(); //로그인 프로세스이므로 버튼을 교체하여야 함.
        };
        loginPnlAni.executeMethodAfterPop(autoLogin, false, true);
    }

    public void onSignupPnlAni()
    {
        signupPnlAni.popUpUiPlay();
    }
    public void offSignupPnlAni(System.Action ac)
    {
        signupPnlAni.executeMethodAfterPop(ac, true, false);
    }
    public void onPwResetPnlAni()
    {
        pwresetPnlAni.popUpUiPlay();
    }
    public void offPwResetPnlAni(System.Action bc)
    {
        pwresetPnlAni.executeMethodAfterPop(bc, true, false);
    }
    public void onErrorupPnlAni()
    {
        mainerrorAni.popUpUiPlay();
    }
    public void offMainErrorPnlAni(System.Action ac)
    {
        mainerrorAni.executeMethodAfterPop(ac, true, false);
    }
    public void onQuitPnlAni()
    {
        quitPnlAni.popUpUiPlay();
    }
    public void offQuitPnlAni(System.Action ac)
    {
        quitPnlAni.executeMethodAfterPop(ac, true, false);
    }

    /// <summary>
    /// Closes the login panel and loads the CreateRoom scene once that animation ends;
    /// Login.CompleteSceneChange calls it after the socket connects.
    /// </summary>
    public void whenSceneChange()
    {
        System.Action loadRoom = () =>
            SceneController.instance.setNextScene(SceneController.Room);
        loginPnlAni.executeMethodAfterPop(loadRoom, true, false);

    }
    public void whenLocalSceneChange()
    {
        System.Action loadRoom = () =>
            SceneController.instance.setNextScene(SceneController.Room);
        localloginPnlAni.executeMethodAfterPop(loadRoom, true, false);
    }

    /// <summary>
    /// Raises the background alpha by 0.04 per frame from 0, about 26 frames; the 0.9 threshold is
    /// met whichever way float rounding lands the last step.
    /// </summary>
    System.Collections.IEnumerator FadeIn()
    {
        for (float i = 0; i <= 1f; i = i + 0.04f)
        {
            Color pcolor = new Vector4(1, 1, 1, i);
            shadowbackground.color = pcolor;
            yield return 0;
        }
        if (shadowbackground.color.a >= 0.9f)
            whenSceneStart();
    }
}
