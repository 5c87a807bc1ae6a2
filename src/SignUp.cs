/*
 * Drives a sign-up panel where each input field's change event revalidates that field, records the
 * result in allDone and outlines the field when it is invalid. Pressing sign up reports the first
 * failing field, or else posts the email, password and trimmed nickname to the server in a
 * coroutine. The returned code is mapped to a localized message. On success the credentials are
 * copied into the login manager's fields and the panel closes shortly after through cancel. Awake
 * must create the delegates before Start attaches them.
 */
using System;
using System.Collections;
using CommonClasses;
using Lean.Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SignUp : MonoBehaviour {
  public GameObject signUpCanvas;
  public InputField inEmail;
  UnityAction<string> onValueChangedEmail;
  public InputField inPw;
  UnityAction<string> onValueChangedPW;
  public InputField inPwCheck;
  UnityAction<string> onValueChangedPWCheck;
  public InputField inNickname;
  UnityAction<string> onValueChangedNickname;
  public Button btnSignUP;
  UnityAction onClickedSignUp;
  public Button btnCancel;
  UnityAction onClickedCancel;

  /// <summary>
  /// One flag per field, indexed by the EMAIL, PW, PW_CHECK and NICKNAME constants, so the
  /// serialized array needs at least four entries; signUp requires all of them to be true.
  /// </summary>
  [SerializeField]
  bool[] allDone;
  bool nickDone;

  public MainErrorManager erroMsg;

  const int EMAIL = 0;
  const int PW = 1;
  const int PW_CHECK = 2;
  const int NICKNAME = 3;

  /// <summary>
  /// Compared against the server's "code" value; ERROR_DATABASE, ERROR_EMAILSEND and
  /// ERROR_DECRYPTION have no case of their own and fall into the default failure branch.
  /// </summary>
  const int ERROR_DATAVERIFICATION = -2;
  const int ERROR_DATABASE = -1;
  const int ERROR_ALREADYEXIST = 1;
  const int ERROR_EMAILSEND = 2;
  const int ERROR_DECRYPTION = 3;
  const int SUCCESS = 0;

  public Login loginMgr;
  public GameObject loading;
  public GameObject complete;
  /// <summary>
  /// Indexed by the same field constants as allDone; an enabled outline marks that field as
  /// invalid.
  /// </summary>
  public Outline[] outlines;

  public Image[] signTitle;

  private void Awake() {
    onValueChangedEmail = new UnityAction<string>(checkEmail);
    onValueChangedPW = new UnityAction<string>(checkPassword);
    onValueChangedPWCheck = new UnityAction<string>(checkPasswordCheck);
    onValueChangedNickname = new UnityAction<string>(checkNickname);
    onClickedSignUp = new UnityAction(signUp);
    onClickedCancel = new UnityAction(cancel);

    signUpCanvas.SetActive(false);
  }

  private void Start() {
    inEmail.onValueChanged.AddListener(onValueChangedEmail);
    inPw.onValueChanged.AddListener(onValueChangedPW);
    inPwCheck.onValueChanged.AddListener(onValueChangedPWCheck);
    inNickname.onValueChanged.AddListener(onValueChangedNickname);

    btnSignUP.onClick.AddListener(onClickedSignUp);
    btnCancel.onClick.AddListener(onClickedCancel);
  }

  void cancel() {
    // Password fields are cleared even when the panel is already hidden.
    InitList();
    if (signUpCanvas.activeSelf) {
      var callback = new Action(() => {
        complete.SetActive(false);
        signUpCanvas.SetActive(false);
        OnSignTitle(true);
      });

      // The panel is hidden only when the close animation finishes, through the callback.
      MainAnimationCtrl.instance.offSignupPnlAni(callback);
    }
  }

  void signUp() {
    // Locks the inputs for one second to absorb repeated clicks.
    StartCoroutine(ClickCoolTime());

    // Checks fields in index order and stops at the first invalid one, so only one message shows;
    // for example, a valid email with a bad password reports only NotPwd.
    for (int i = 0; i < allDone.Length; i++) {
      if (allDone[i].Equals(false)) {
        switch (i) {
          case EMAIL:
            erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("NotEmail"), 1);
            break;
          case PW:
            erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("NotPwd"), 1);
            break;
          case PW_CHECK:
            erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("NotMatchPwd"), 1);
            break;
          case NICKNAME:
            erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("SignNotNick"), 1);
            break;
        }
        return;
      }
    }

    // Cancels the cooldown so it cannot re-enable the UI while the request is pending.
    StopAllCoroutines();
    StartCoroutine(corSendToData(inEmail.text, inPw.text, inNickname.text.Trim()));
  }

  void checkPasswordCheck(string pwcheck) {
    // Two empty strings also match, but an empty password is still rejected through allDone[PW].
    if (inPw.text.Equals(pwcheck)) {
      outlineCtrl(PW_CHECK, false);
      allDone[PW_CHECK] = true;
    }
    else {
      outlineCtrl(PW_CHECK, true);
      allDone[PW_CHECK] = false;
    }
  }

  void checkPassword(string pw) {
    if (RegexUtilities.IsAround(pw, 4, 20)) {
      outlineCtrl(PW, false);
      allDone[PW] = true;
    }
    else {
      outlineCtrl(PW, true);
      allDone[PW] = false;
    }

    // A new password can break or restore the match with the confirmation field, so that check
    // reruns.
    checkPasswordCheck(inPwCheck.text);
  }

  void checkNickname(string nick) {
    // Leading and trailing spaces are ignored here, and they are also trimmed from the value sent
    // to the server.
    string nickTrim = nick.Trim();

    if (RegexUtilities.IsAround(nickTrim, 1, 8)) {
      if (RegexUtilities.HasNoSpecial(nickTrim)) {
        outlineCtrl(NICKNAME, false);
        allDone[NICKNAME] = true;
      }
      else {
        outlineCtrl(NICKNAME, true);
        allDone[NICKNAME] = false;
      }
    }
    else {
      outlineCtrl(NICKNAME, true);
      allDone[NICKNAME] = false;
    }
  }

  void checkEmail(string email) {
    if (RegexUtilities.IsValidEmail(email)) {
      outlineCtrl(EMAIL, false);
      allDone[EMAIL] = true;
    }
    else {
      outlineCtrl(EMAIL, true);
      allDone[EMAIL] = false;
    }
  }

  // if email, password, nickname is collected by Server standards,
  // comeback result data from Server
  IEnumerator corSendToData(string email, string pw, string nick) {
    OnSignTitle(false);
    loading.SetActive(true);
    enableSignUI(false);

    Debug.Log("[Send To register] " + "Email : " + email + " Nickname : " + nick);
    // Resumes after the frame is rendered, so the loading indicator and locked UI appear before
    // the request starts.
    yield return new WaitForEndOfFrame();

    WWWForm form = new WWWForm();
    form.AddField("id", email);
    form.AddField("pw", pw);
    form.AddField("nick", nick);

    WWW www = new WWW("https://signup.example/register", form);
    yield return www;

    if (string.IsNullOrEmpty(www.error)) {
      Debug.Log("[Server Connected] " + www.text);
      JSONObject jsonObject = new JSONObject(www.text);

      // The parsed JSON is turned back into text so Common.JsonToInt can read its "code" field.
      switch (Common.JsonToInt(jsonObject.ToString(), "code")) {
        case ERROR_DATAVERIFICATION:
          OnSignTitle(true);
          loading.SetActive(false);
          erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("SignUpFail"), 1);    //회원가입 실패
          Debug.Log("입력값 검증 실패");
          break;
        case ERROR_ALREADYEXIST:
          OnSignTitle(true);
          loading.SetActive(false);
          erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("ExistUser"), 1);    //이미 있는 아이디
          Debug.Log("이미 존재하는 유저");
          break;
        // Only this branch calls enableSignUI(true); after a failure code the inputs remain
        // disabled until the error message is closed (MainErrorManager re-enables them).
        case SUCCESS:
          loading.SetActive(false);
          complete.SetActive(true);
          enableSignUI(true);

          // Prefills the login form with the new credentials.
          loginMgr.inEmail.text = email;
          loginMgr.inPW.text = pw;

          // Called by name, so renaming onSignUpSuccess breaks this call; the 0.6 second delay
          // keeps the complete indicator visible before the panel closes.
          Invoke("onSignUpSuccess", 0.6f);
          break;
        default:
          OnSignTitle(true);
          loading.SetActive(false);
          erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("SignUpFail"), 1);    //회원가입 실패
          break;
      }

      // Runs for every server reply but not on a connection failure, where the password fields
      // keep their text.
      InitList();
    }
    else {    // Server Connecting failed
      OnSignTitle(true);
      loading.SetActive(false);
      erroMsg.onErrorMessage(LeanLocalization.GetTranslationText("ServerErr"), 1);
      Debug.Log("[Server ERROR] " + www.error);
    }
  }

  void onSignUpSuccess() {
    cancel();
  }

  void InitList() {
    Debug.Log("SignUp InputFields are initialized.");

    inPw.text = string.Empty;
    // Shows the outline on each emptied password field through that field's own Outline component,
    // not the outlines array.
    inPw.gameObject.GetComponent<Outline>().enabled = true;
    inPwCheck.text = string.Empty;
    inPwCheck.gameObject.GetComponent<Outline>().enabled = true;
  }

  void outlineCtrl(int type, bool active) {
    outlines[type].enabled = active;
  }

  IEnumerator ClickCoolTime() {
    enableSignUI(false);
    yield return new WaitForSeconds(1.0f);
    enableSignUI(true);
  }

  public void enableSignUI(bool tf) {
    inEmail.enabled = tf;
    inPw.enabled = tf;
    inPwCheck.enabled = tf;
    inNickname.enabled = tf;
    btnSignUP.interactable = tf;
    btnCancel.interactable = tf;

    // Buttons use animation transitions while usable and color tint while locked.
    if (tf) {
      btnSignUP.transition = Selectable.Transition.Animation;
      btnCancel.transition = Selectable.Transition.Animation;
    }
    else {
      btnSignUP.transition = Selectable.Transition.ColorTint;
      btnCancel.transition = Selectable.Transition.ColorTint;
    }
  }

  public void OnSignTitle(bool siti) {
    for (int i = 0; i < signTitle.Length; i++) {
      signTitle[i].enabled = siti;
    }
  }
}
