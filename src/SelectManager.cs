/*
 * Drives the player's side of character selection and the ready button. A pick goes to
 * startChangeChr, which locks the icons briefly, shows a loading image and sends the request
 * through SelectCharacterOnServer. The server handlers then call successChangeChr or
 * FailChangeChr; if neither arrives, a 4-second coroutine calls FailChangeChr itself. The ready
 * button toggles a pending isReadyTmp, sent with sendReady, which becomes isReady only when
 * onGetReady reports success. Awake reads GamePlayer, CommonServerMgr and NicknameViewer
 * instances, so they must already exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using Newtonsoft.Json;

public class SelectManager : MonoBehaviour
{
    /// <summary>
    /// Ready shows the ready sprite and hides imgReady. Cancel shows the cancel sprite and
    /// imgReady. Wait also disables the button and stops every running coroutine.
    /// </summary>
    private enum STATE { Ready, Cancel, Wait };
    private static SelectManager _instance;
    /// <summary>
    /// Character index the server last confirmed for this player, with -1 for none; it also indexes
    /// characterSelect.
    /// </summary>
    [SerializeField] private int _currIndex;

    //Model
    public CharacterObj chrObj;
    public CharacterName chrName;
    public GameObject imgLoading;

    //Ready Button
    public GameObject imgReady;
    public GameObject imgAlReady;
    public GameObject imgNotSelect;
    public Button btnReady;
    public Sprite sprReady;
    public Sprite sprNoReady;
    private STATE state;

    /// <summary>
    /// isReady is the approved state and isReadyTmp the requested one. They differ only while a
    /// ready request is pending.
    /// </summary>
    public int isReady;    // Server 승인
    private int isReadyTmp; // Tmp

    /// <summary>
    /// True from startChangeChr until success or failure, and blocks a second request meanwhile.
    /// </summary>
    private bool selecting;
    /// <summary>
    /// Holds the running timeout so success or failure can stop it; null when no timeout is
    /// running.
    /// </summary>
    private IEnumerator corSelectDeley;

    public Image backGroundImg;
    public Sprite[] backGroundSpr;
    public GameObject[] titleImg;

    public static SelectManager instance
    {
        get { return _instance; }
    }

    public int currIndex
    {
        get { return _currIndex; }
        set { _currIndex = value; }
    }

    private void Awake()
    {
        _instance = this;
        currIndex = -1;

        isReady = 0;
        isReadyTmp = 0;

        selecting = false;
        corSelectDeley = null;


        // selectGame is used directly as an index, so both arrays need an entry for each value it
        // can take.
        backGroundImg.sprite = backGroundSpr[GamePlayer.instance.selectGame];
        titleImg[GamePlayer.instance.selectGame].SetActive(true);

        imgLoading.SetActive(false);
        btnReady.onClick.AddListener(() => { onReadyBtnClick(); });

        if (CommonServerMgr.instance.ErrorState)
            CommonServerMgr.instance.closeErrorBtn();

        if (NicknameViewer.instance.creditsPnl.activeSelf)
            NicknameViewer.instance.OffCreditsUI();

        if (NicknameViewer.instance.inputBlock.activeSelf)
            NicknameViewer.instance.offAccountUi();
    }

    private void Start()
    {
        NicknameViewer.instance.language.gameObject.GetComponent<Image>().color = Color.gray;
        NicknameViewer.instance.language.enabled = false;

        NicknameViewer.instance.logoutBtn.GetComponent<Button>().transition = Button.Transition.ColorTint;
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().interactable = false;

        // Loaded before readyBtnState so the first state already uses the localized sprites.
        sprReady = LeanLocalization.GetTranslationObject("Ready") as Sprite;
        sprNoReady = LeanLocalization.GetTranslationObject("NoReady") as Sprite;

        readyBtnState(STATE.Ready);
    }

    public void startChangeChr(int newIndex)
    {
        Debug.Log("Start Change Character");

        // Asking for the current character, or asking while a request is pending, does nothing.
        if (currIndex == newIndex || selecting)
        {
            Debug.Log("You are already selected this character.");
            return;
        }

        selecting = true;
        imgLoading.SetActive(true);

        StartCoroutine(CharacterSelectCoolTime());

        corSelectDeley = SelectChrDeley();
        StartCoroutine(corSelectDeley);
        // The request goes out after corSelectDeley is stored, so a reply handler finds a
        // coroutine to stop.
        SelectCharacterOnServer.instance.sendChr(currIndex, newIndex);
    }

    public void successChangeChr(int getServerIndex)
    {
        Debug.Log("Success Change Character");
        // Stopping the timeout keeps it from running FailChangeChr for a request that already
        // succeeded.
        if (corSelectDeley != null)
        {
            StopCoroutine(corSelectDeley);
            corSelectDeley = null;
        }

        // Hides the old pick's marker before currIndex changes; a server index of -1 shows no
        // marker and no model. Example: currIndex 2 and server index 5 hide characterSelect[2],
        // then show characterSelect[5] and run model 5.
        if (currIndex > -1 && SelectCharacterOnServer.instance.characterSelect[currIndex].activeSelf)
        {
            SelectCharacterOnServer.instance.characterSelect[currIndex].SetActive(false);
        }

        GamePlayer.instance.user.user_char = getServerIndex;
        currIndex = getServerIndex;

        if (currIndex > -1)
        {
            chrObj.ChangeView(currIndex);
            chrName.ChangeName(currIndex);
            SelectCharacterOnServer.instance.characterSelect[currIndex].SetActive(true);
            chrObj.RunObj(currIndex);
        }
        selecting = false;
        imgLoading.SetActive(false);
    }

    public void FailChangeChr()
    {
        if(corSelectDeley != null)
        {
            StopCoroutine(corSelectDeley);
            corSelectDeley = null;
        }
        selecting = false;
        imgLoading.SetActive(false);
        // imgAlReady is shown both when the server refuses and when the timeout ends the request.
        imgAlReady.SetActive(true);
    }

    public IEnumerator SelectChrDeley()
    {
        // If no reply has cleared selecting within 4 seconds, the request is treated as refused.
        yield return new WaitForSeconds(4f);
        if(selecting) FailChangeChr();
    }

    private void onReadyBtnClick()
    {
        Debug.Log("준비 버튼 클릭!");
        // The button is locked for 0.8 s on every click, even when no character is chosen.
        StartCoroutine(ClickCoolTime());

        if (currIndex < 0)
        {
            imgNotSelect.SetActive(true);
            return;
        }

        // 클릭시 Tmp에 저장 false-> true, true -> false
        // 서버에서 준비 승인시 true -> false, false -> true

        if (isReadyTmp == 0) isReadyTmp = 1;
        else if (isReadyTmp == 1) isReadyTmp = 0;

        // The cancel look is shown at once, before the server answers; onGetReady later redraws
        // from the approved value.
        readyBtnState(STATE.Cancel);

        SelectCharacterOnServer.instance.sendReady(isReadyTmp);
    }

    /// <summary>
    /// A refused request puts isReadyTmp back to the last approved isReady, so the button shows that
    /// state again and the next click asks for the same change.
    /// </summary>
    public void onGetReady(bool result)
    {
        if (result) isReady = isReadyTmp;
        else isReadyTmp = isReady;
        // Redraws from the approved value: 1 shows Cancel and 0 shows Ready.
        switch (isReady)
        {
            case 1:
                readyBtnState(STATE.Cancel);
                break;

            case 0:
                readyBtnState(STATE.Ready);
                break;

            default:
                readyBtnState(STATE.Wait);	// 모든 프리팹 뜰 때까지 버튼 비활성화
                break;
        }
    }

    private void readyBtnState(STATE state)
    {
        Image btnImage = btnReady.GetComponent<Image>();
        switch (state)
        {
            case STATE.Ready:
                btnImage.sprite = sprReady;
                imgReady.SetActive(false);
                break;

            case STATE.Cancel:
                btnImage.sprite = sprNoReady;
                imgReady.SetActive(true);
                break;

            case STATE.Wait:
                btnImage.sprite = sprReady;

                // StopAllCoroutines also ends any pending select timeout and any cooldown, so
                // ClickCoolTime cannot turn the button back on.
                StopAllCoroutines();
                btnReady.interactable = false;
                btnReady.transition = Selectable.Transition.ColorTint;

                imgReady.SetActive(true);
                break;
        }
    }

    private IEnumerator ClickCoolTime()
    {
        // ColorTint is used while locked and Animation once unlocked, so the disabled look shows
        // during the wait.
        btnReady.interactable = false;
        btnReady.transition = Selectable.Transition.ColorTint;

        yield return new WaitForSeconds(0.8f);

        btnReady.interactable = true;
        btnReady.transition = Selectable.Transition.Animation;
    }

    private IEnumerator CharacterSelectCoolTime()
    {
        // Locks every character icon for 0.35 s, then makes them all interactable again. This
        // changes interactable, not the enabled flag the socket handlers use to mark taken icons.
        for (int i = 0; i < SelectCharacterOnServer.instance.characterIcon.Count; i++)
        {
            SelectCharacterOnServer.instance.characterIcon[i].GetComponent<Button>().interactable = false;
            SelectCharacterOnServer.instance.characterIcon[i].GetComponent<Button>().transition = Selectable.Transition.ColorTint;
        }

        yield return new WaitForSeconds(0.35f);

        for (int i = 0; i < SelectCharacterOnServer.instance.characterIcon.Count; i++)
        {
            SelectCharacterOnServer.instance.characterIcon[i].GetComponent<Button>().interactable = true;
            SelectCharacterOnServer.instance.characterIcon[i].GetComponent<Button>().transition = Selectable.Transition.Animation;
        }
    }

    private void Update()
    {
        // GetKey is true on each frame the key is held, so onReturnMessge is called on every such
        // frame while ErrorState is false.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (CommonServerMgr.instance.ErrorState == false)
            {
                CommonServerMgr.instance.onReturnMessge(LeanLocalization.GetTranslationText("WillExit"), 1);
            }
        }
    }
}
