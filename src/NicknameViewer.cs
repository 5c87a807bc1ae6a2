/*
 * Persistent singleton for the nickname bar, the account panel, the language drop-down and the
 * credits panel. Awake keeps the first instance and destroys later copies, and scene loads then
 * drive it: it destroys itself on "Start", hides the bar on "Main" and shows it on "CreateRoom".
 * setNickname splits a "name#tag" string between the bar and the account panel. For language
 * selection, setLanguageList, labelLanguageList and checkMarks are read with one shared index, and
 * selectLanguage holds the index of the ticked entry.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NicknameViewer : MonoBehaviour {

    private static NicknameViewer _instance;

    public static NicknameViewer instance {
        get { return _instance;}
        set { _instance = value; }
    }

    public GameObject pnlNicknameBar;
    public UiAnimationEditor accountPnl;

    // AccountPnl
    public Text accountId;
    public Text accountName;
    public Text accountTag;
    public GameObject inputBlock;
    public GameObject setBtn;
    public GameObject logoutBtn;

    //언어 변경
    public Button language;
    public Text dropdownLabel;
    public GameObject templet;

    public string[] setLanguageList;
    public Text[] labelLanguageList;
    public GameObject[] checkMarks;
    int selectLanguage;

    //Credit
    public GameObject creditsPnl;
    public UiAnimationEditor creditsUIAnim;
    public Scrollbar creditsScroll;

    public Transform nickArrPos;

    // Use this for initialization

    private void Awake()
    {
        // The account panel starts at zero scale, and popUpUiPlay is what later brings it into
        // view.
        accountPnl.transform.localScale=Vector3.zero;

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // The duplicate returns before registering as persistent. Unity calls OnDisable when
            // it is destroyed, so its scene-load subscription is removed too.
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoadManager.DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        // If the current language matches no entry, selectLanguage stays 0, no mark is ticked and
        // the label keeps its inspector text.
        for (int i= 0; i < setLanguageList.Length; i++)
        {
            if (Lean.Localization.LeanLocalization.CurrentLanguage.Equals(setLanguageList[i]))
            {
                dropdownLabel.text = labelLanguageList[i].text;
                checkMarks[i].SetActive(true);
                selectLanguage = i;
                break;
            }
        }

    }

    public void setNickname(string nickname)
    {
        // Example: "Hero#1234" gives ["Hero", "1234"], so the bar shows "Hero" and the tag
        // "#1234". "Hero" alone gives the tag "NONE", and with "a#b#c" the tag is "#b" and "c" is
        // dropped.
        string[] modifyNickname = Regex.Split(nickname, "#");

        pnlNicknameBar.SetActive(true);
        pnlNicknameBar.GetComponentInChildren<Text>().text = modifyNickname[0];

        // For serverType 0 the account line shows the email, for 1 the translated guest label; any
        // other value leaves the previous text.
        if (CommonServerMgr.instance.serverType == 0) { 
            accountId.text = GamePlayer.instance.user.user_email;
        } else if (CommonServerMgr.instance.serverType == 1) {
            accountId.text = Lean.Localization.LeanLocalization.GetTranslationText("GUEST");
        }

        // The name field takes the full stored nickname from GamePlayer, not the split argument.
        accountName.text = GamePlayer.instance.user.user_nickname;

        if (modifyNickname.Length > 1)
        {
            accountTag.text = "#"+modifyNickname[1];
        }
        else
        {
            accountTag.text = "NONE";
        }
    }

    void OnEnable()
    {
        Debug.Log(GetType().ToString() + " OnEnable");
        // The handler is added on enable and removed on disable, so a destroyed instance is no
        // longer called on scene loads.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        Debug.Log(GetType().ToString() + " OnDisable");
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        switch (scene.name) {
            case "Start":
                // A destroyed Unity object compares equal to null, so the next NicknameViewer's
                // Awake sees instance == null and takes over.
                DestroyImmediate(gameObject);
                break;

            case "Main":
                pnlNicknameBar.SetActive(false);
                break;

            case "CreateRoom":
                pnlNicknameBar.SetActive(true);
                break;
        }
    }


    public void onAccountUi() {
        inputBlock.SetActive(true);
        accountPnl.popUpUiPlay();
    }

    public void offAccountUi() {

        System.Action a = delegate ()
        {
            inputBlock.SetActive(false);
        };

        // inputBlock, switched on by onAccountUi, is switched off only through the callback given
        // to executeMethodAfterPop.
        accountPnl.executeMethodAfterPop(a, true, false);
    }

    public void LogoutBtn()
    {
        CommonServerMgr.instance.onReturnMessge(Lean.Localization.LeanLocalization.GetTranslationText("TryLogOut"), 0);
    }

    public void ChangeLanguage(Text text)
    {
        // Any label text other than this one selects English.
        if (text.text.Equals("한국어"))
        {
            Lean.Localization.LeanLocalization.CurrentLanguage = "Korean";
        }
        else
        {
            Lean.Localization.LeanLocalization.CurrentLanguage = "English";
        }
    }

    public void onSelectLangauageBtn()
    {
        if (templet.activeSelf)
        {
            templet.SetActive(false);
        }
        else if(templet.activeSelf== false)
        {
            templet.SetActive(true);
        }
    }

    public void ChangeLangauge2(int t)
    {
        // Choosing the language already in use returns before templet is hidden, so the list stays
        // open.
        if (Lean.Localization.LeanLocalization.CurrentLanguage.Equals(setLanguageList[t]))
        {
            return;
        }

        Lean.Localization.LeanLocalization.CurrentLanguage = setLanguageList[t];
        dropdownLabel.text = labelLanguageList[t].text;
        // The old mark is cleared through selectLanguage before it is overwritten; the other order
        // would leave two marks ticked.
        checkMarks[selectLanguage].SetActive(false);
        selectLanguage = t;
        checkMarks[t].SetActive(true);
        templet.SetActive(false);
    }

    public void OnCreditsUI()
    {
        creditsPnl.SetActive(true);
        creditsUIAnim.popUpUiPlay();
    }

    public void OffCreditsUI()
    {
        System.Action a = delegate ()
        {
            creditsPnl.SetActive(false);
        };
        creditsUIAnim.executeMethodAfterPop(a, true, false);

    }
}
