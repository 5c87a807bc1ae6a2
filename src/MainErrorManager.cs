/*
 * Shows and hides one error canvas for the main screen, plus a quit prompt opened with Escape that
 * reuses the same canvas. onErrorMessage stores a type code, and offErrorMessage reads it after
 * starting the close animation to decide which form to clear or unlock. Update records whether an
 * error was showing before the quit prompt replaced it, so OffQuiteMessege can bring that error
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainErrorManager : MonoBehaviour {

    public MainButtonManager btnManager;
    public SignUp signManager;

    public GameObject ErrorCanvas;
    public GameObject errorImage;
    public GameObject quitImage;

    /// <summary>
    /// -1 matches no case in offErrorMessage, so closing before any error has been shown only plays
    /// the hide animation.
    /// </summary>
    int errortype = -1;
    bool errorUnderQuit;

    // Confirm Error
    // errortype 0 : Login error
    // errortype 1 : Signup error
    // errortype 2 : Pwreset error
    public void onErrorMessage(string er, int tp) {
        errortype = tp;
        ErrorCanvas.SetActive(true);
        ErrorCanvas.GetComponentInChildren<Text>().text = er;
        MainAnimationCtrl.instance.onErrorupPnlAni();
    }
    
    public void offErrorMessage() {
        System.Action a = delegate ()
        {
            // Hiding is passed to the animation controller as a callback instead of being done
            // here.
            ErrorCanvas.SetActive(false);
        };

        MainAnimationCtrl.instance.offMainErrorPnlAni(a);

        switch (errortype) {
            case 0:
                // Login error: both fields are emptied and the form that ClickCoolTime or the
                // login flow locked is unlocked. Type 2 leaves the reset form as it is.
                btnManager.loginMgr.inEmail.text = string.Empty;
                btnManager.loginMgr.inPW.text = string.Empty;
                btnManager.enableLoginUI(true);
                break;

            case 1:
                signManager.enableSignUI(true);
                break;
            case 2:
                break;
            case 4:
                DontDestroyOnLoadManager.DestroyAll();
                SceneManager.LoadScene("Start");
                break;
        }
    }

    public void OffQuiteMessege() {
        System.Action a = delegate ()
        {
            quitImage.SetActive(false);
            errorImage.SetActive(true);
            // An error that the quit prompt covered shows again, so its own close still unlocks its form.
            ErrorCanvas.SetActive(errorUnderQuit);
        };

        MainAnimationCtrl.instance.offQuitPnlAni(a);
    }

    // Quit Meesage
    public void QuiteApp() {
        Application.Quit();
    }

    //Show quite messege
    void Update() {
        // GetKey is true on every frame the key is held; the activeSelf check keeps the prompt
        // from being opened again on each of those frames.
        if (Input.GetKey(KeyCode.Escape)) {

            if (!quitImage.activeSelf) {
                // Read before ErrorCanvas is forced on below; reading it afterwards would make the
                // first part always true.
                errorUnderQuit = ErrorCanvas.activeSelf && errorImage.activeSelf;
                ErrorCanvas.SetActive(true);
                errorImage.SetActive(false);
                quitImage.SetActive(true);

                MainAnimationCtrl.instance.onQuitPnlAni();
            }
        }
    }

}
