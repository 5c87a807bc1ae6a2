/*
 * Runs the end-of-game results screen. Awake takes the socket and the selected game from shared
 * singletons, sets the background and title, and clears the player's saved key. It also wires
 * buttons that emit "disconnect" and load another scene. If CommonServerMgr holds a ranking
 * string, Awake fills the per-game ranking panel through RankingTally and SetRanking. A "total"
 * section in that data goes through TotalRankingTally and SetTotalRanking, which also set
 * gameResult for the exit button's Ending path. Start begins a looping dot animation when the
 * next-game text is visible.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lean.Localization;
using socket.io;
using CommonClasses;

public class EndGameCtrl : MonoBehaviour
{	
	public Button btnGoMain;
    public Button btnGoEnterRoom;
	public Button rankingExitBtn;
	public Button totalRankBtn;
	public Button Retry;

	public Text Msg;
	public Text retryMsg;

    private Socket io; 
    
    public Sprite[] backGroundSpr;

	string loadingText = "";

	/// <summary>
	/// Stays 0 unless TotalRankingTally finds a "win" field. rankingExitBtn passes this value to
	/// OnStoryViewPanel.
	/// </summary>
	int gameResult = 0;		//0 패배, 1 승리

	[Header("Ranking Display")]
	public GameObject[] titleImg;
	public Image rankBackImg;
	public Image myRankImg;
	public GameObject[] topRankImg;
	public GameObject[] blankImg;
	public Image[]	chrImg;
	public Text[] rankText;
	public Text[] nickText;
	public Text[] scoreText;
	public GameObject rankingPnl;
	public Image animalResult;
	public GameObject[] resultImg;

	public Text nextGameLoadText;

	[Header("Total Ranking Display")]
	public Image totalMyRankImg;
	public GameObject[] totalTopRankImg;
    public GameObject[] totalblankImg;
    public Image[] totalChrImg;
    public Text[] totalRankText;
    public Text[] totalNickText;
    public Text[] totalScoreText;
	public Image totalAnimalResult;
	public GameObject[] totalResultImg;
	public GameObject totalRankingPnl;

	[Header("Ranking Sprite")]
	public Sprite[] rankBackSpr;
	public Sprite[] chrSpr;
	public Sprite[] smallchrSpr;
	public Sprite[] rankSpr;
	public Color32[] rankColor;
	public Sprite[] animalResultSpr;

	void Awake()
	{
        io = CommonServerMgr.instance.io;
		gameResult = 0;

        // 게임별 배경 잡아주기
		CommonServerMgr.instance.scrrenDoor.GetComponent<Image>().sprite = this.backGroundSpr[GamePlayer.instance.selectGame];

		// Guards the index, because titleImg may have fewer entries than there are games;
		// out-of-range games show no title.
		if(titleImg.Length > GamePlayer.instance.selectGame)
		{
			titleImg[GamePlayer.instance.selectGame].SetActive(true);
		}

		CommonServerMgr.instance.ReturnRoomCheck = false;
		//게임이 끝나는 시점에서 key정보를 초기화. - 정상적으로 재시작됨
		PlayerPrefs.DeleteKey(GamePlayer.instance.user.user_nickname);

		// Applies only to games 0 and 1 when GameName.GetMode is true. It hides the exit button
		// and shows the next-game text, which Start then animates.
		if (GamePlayer.instance.selectGame < 2)
        {
			if (GameName.GetMode(CommonServerMgr.instance.connectServer))    //스토리모드일 경우
			{

				rankingExitBtn.gameObject.SetActive(false);
				nextGameLoadText.gameObject.SetActive(true);
			}

		}

		// Every navigation button emits "disconnect" before loading a scene; only this one also
		// calls DontDestroyOnLoadManager.DestroyAll.
		btnGoMain.onClick.AddListener(() => {

			io.Emit("disconnect");
			DontDestroyOnLoadManager.DestroyAll();
			SceneManager.LoadScene("Start");
		});

		btnGoEnterRoom.onClick.AddListener(() =>
		{
			io.Emit("disconnect");
			SceneManager.LoadScene("CreateRoom");
		});

		// Takes the Ending path only when GetMode is true and selectGame is 2 or more. It hands
		// over gameResult, which is 0 unless total ranking data set it; every other case returns
		// to CreateRoom.
		rankingExitBtn.onClick.AddListener(() => {
			io.Emit("disconnect");

			if (GameName.GetMode(CommonServerMgr.instance.connectServer) && GamePlayer.instance.selectGame >= 2)
			{
				//Ending 만들기
				CommonServerMgr.instance.OnStoryViewPanel(true, gameResult);
				SceneManager.LoadScene("Ending");
			}
			else
			{
				SceneManager.LoadScene("CreateRoom");
			}

		});

		// Retry only changes the UI here: it shows a localized wait message and hides Msg, Retry
		// and btnGoEnterRoom. Nothing is emitted.
		Retry.onClick.AddListener(() =>{
			retryMsg.text = LeanLocalization.GetTranslationText("PleaseWait");
			Msg.gameObject.SetActive(false);
			retryMsg.gameObject.SetActive(true);

			Retry.gameObject.SetActive(false);
			btnGoEnterRoom.gameObject.SetActive(false);
		});

		// Kept hidden until RankingTally turns it on as its last display step.
		rankingPnl.SetActive(false);

		if(!CommonServerMgr.instance.rankingResult.Equals(string.Empty))
		{
			Debug.Log("랭킹받음");
			RankingTally(CommonServerMgr.instance.rankingResult);
		}
		else
		{
			Debug.Log("랭킹 못받음");
		}
	}

	void Start()	//다음 게임으로 이동	
	{		
		// Start runs after Awake, so this check sees the story-mode activation above. Disabling
		// LeanLocalizedText keeps it from overwriting the animated text.
		if(nextGameLoadText.gameObject.activeSelf)
		{
			loadingText = nextGameLoadText.text;
			nextGameLoadText.GetComponent<LeanLocalizedText>().enabled = false;
			StartCoroutine(LoadingTextAnim());
		}
	}

	/// <summary>
	/// Row 0 is the player: the nickname and character come from GamePlayer, and rank and score
	/// come from "my". Rows 1 and up follow the "top" array in order. Numeric fields go through
	/// int.Parse, which throws on non-numeric text.
	/// </summary>
	public void RankingTally(string rankdata)
	{
		//순서는 본인->1등->2등 === nick, char, rank, score 

		//게임별 랭킹 보드 색상 변경
		if(rankBackSpr.Length > GamePlayer.instance.selectGame)
		{
			rankBackImg.sprite = rankBackSpr[GamePlayer.instance.selectGame];
		}

		JSONObject jsonRankData = new JSONObject(rankdata);

		JSONObject jsonMy = new JSONObject(jsonRankData.GetField("my").ToString());

		// JsonToInt returns -1 when the key is missing or unparseable, so that value flows into
		// the displayed rank and score.
		int my_rank = Common.JsonToInt(jsonMy.ToString(), "rank");
		int my_score = Common.JsonToInt(jsonMy.ToString(), "score");

		SetRanking(0, GamePlayer.instance.user.user_nickname, GamePlayer.instance.user.user_char, my_rank, my_score.ToString());

		JSONObject jsonTopList = new JSONObject(jsonRankData.GetField("top").ToString());

		for(int i = 0; i < jsonTopList.list.Count; i++)
		{
			// Replacing quotes with spaces and trimming strips JSON string quotes: "\"7\"" becomes
			// " 7 " and then "7", which parses to 7.
			int top_chr = int.Parse(jsonTopList[i].GetField("chr").ToString().Replace('"', ' ').Trim());
			string top_name = jsonTopList[i].GetField("name").ToString().Replace('"', ' ').Trim();
			int top_score = int.Parse(jsonTopList[i].GetField("score").ToString().Replace('"', ' ').Trim());
			int top_rank = int.Parse(jsonTopList[i].GetField("rank").ToString().Replace('"', ' ').Trim());

			SetRanking(i + 1, top_name, top_chr, top_rank, top_score.ToString());
		}

		//top에 데이터가 3개에서 부족할 경우 이미지 변경
		if(jsonTopList.list.Count < 3)
		{
			// topRankImg is indexed by top position, not row index. With one top entry, positions
			// 1 and up switch to their blank images.
			for(int i = jsonTopList.list.Count; i < this.topRankImg.Length; i++)
			{
				this.topRankImg[i].SetActive(false);
				this.blankImg[i].SetActive(true);
			}
		}

		// "win" is read from the whole rankdata string. A value of 1 shows the win image and
		// sprite 1; any other value, including -1 from a failed parse, shows the loss image and
		// sprite 0.
		if (jsonRankData.GetField("win") != null)
        {
			//win의 값이 1이면 승리, 0이면 패배
			int win = Common.JsonToInt(rankdata,"win");

			if(win == 1)
			{
				this.resultImg[1].SetActive(true);
				this.resultImg[0].SetActive(false);
				this.animalResult.sprite = this.animalResultSpr[1];
			}
			else
			{
				this.resultImg[0].SetActive(true);
				this.resultImg[1].SetActive(false);
				this.animalResult.sprite = this.animalResultSpr[0];
			}
		}

		// The nested object is passed on as a string; TotalRankingTally then swaps the exit button
		// for totalRankBtn.
		if (jsonRankData.GetField("total") != null)
        {
			//총합 랭킹 결과 항목이 있다면 
			TotalRankingTally(jsonRankData.GetField("total").ToString());
        }

		rankingPnl.SetActive(true);

		// Clearing the shared result stops a later Awake from redisplaying this ranking.
		CommonServerMgr.instance.rankingResult = string.Empty;
	}

	/// <summary>
	/// Indexes past nickText are ignored. The nickname is cut at the first '#': "kim#12" shows
	/// "kim". Row 0 uses the large chrSpr; other rows use smallchrSpr. An out-of-range chr falls
	/// back to chrSpr[0] in both cases.
	/// </summary>
	public void SetRanking(int index, string nick, int chr, int rank, string score)
	{
		if(this.nickText.Length <= index)
		{
			return;
		}

		this.nickText[index].text = Regex.Split(nick,"#")[0];
		
		//chr의 경우 캐릭터 - 큰 곳에 출력
		if (index == 0)
		{
			if (chr >= 0 && chr < chrSpr.Length)
			{
				chrImg[index].sprite = chrSpr[chr];
			}
			else
			{
				chrImg[index].sprite = chrSpr[0];
			}
		}
		else
		{
			if (chr >= 0 && chr < chrSpr.Length)
			{
				// The bound is checked against chrSpr, so smallchrSpr must be at least as long as
				// chrSpr.
				chrImg[index].sprite = smallchrSpr[chr];
			}
			else
			{
				chrImg[index].sprite = chrSpr[0];
			}
		}

		this.rankText[index].text = rank.ToString();
		this.scoreText[index].text = score;

		//본인일 경우 추가 색상 처리
		if (index == 0)
		{
			//0~3을 넘어가지 않으면 rank값에 해당되는 그림 3을 넘으면 0번 그림
			if (rank < 4)
			{
				// Ranks below 4 pick their own sprite and color: rank 2 gives rankSpr[2]. Ranks of
				// 4 or more use entry 0: rank 9 gives rankSpr[0].
				this.myRankImg.sprite = rankSpr[rank];
				this.rankText[index].color = this.rankColor[rank];
			}
			else
			{
				this.myRankImg.sprite = rankSpr[0];
				this.rankText[index].color = this.rankColor[0];
			}
		}

	}
	
	/// <summary>
	/// Shows the base text with 0, 1, 2 and then 3 dots, 0.5 s apart, then starts a new copy of
	/// itself. The loop repeats every 2 s until coroutines on this object stop. Chinese languages
	/// use "。" as the dot.
	/// </summary>
	IEnumerator LoadingTextAnim()
	{
		// The animated base text comes from CommonServerMgr, not from the loadingText saved in
		// Start.
		string loadingStr = CommonServerMgr.instance.nextloadingText;
		string strStop = ".";
		if (LeanLocalization.CurrentLanguage.Contains("Chinese"))
		{
			strStop = "。";

		}

		nextGameLoadText.text = loadingStr;
		yield return new WaitForSeconds(.5f);
		nextGameLoadText.text = loadingStr+strStop;
		yield return new WaitForSeconds(.5f);
		nextGameLoadText.text = loadingStr+strStop+strStop;
		yield return new WaitForSeconds(.5f);
		nextGameLoadText.text = loadingStr+strStop+strStop+strStop;
		yield return new WaitForSeconds(.5f);
		StartCoroutine(LoadingTextAnim());
	}

	/// <summary>
	/// Follows the same parsing steps as RankingTally but writes into the total* UI fields and
	/// arrays.
	/// </summary>
	public void TotalRankingTally(string totalrankdata)
	{
		JSONObject totalJsonRankData = new JSONObject(totalrankdata);

		JSONObject totalJsonMy = new JSONObject(totalJsonRankData.GetField("my").ToString());

		int total_my_rank = Common.JsonToInt(totalJsonMy.ToString(), "rank");
		int total_my_score = Common.JsonToInt(totalJsonMy.ToString(), "score");

		SetTotalRanking(0, GamePlayer.instance.user.user_nickname, GamePlayer.instance.user.user_char, total_my_rank, total_my_score.ToString());

		JSONObject totalJsonTopList = new JSONObject(totalJsonRankData.GetField("top").ToString());

		for (int i = 0; i < totalJsonTopList.list.Count; i++)
		{
			int total_top_chr = int.Parse(totalJsonTopList[i].GetField("chr").ToString().Replace('"', ' ').Trim());
			string total_top_name = totalJsonTopList[i].GetField("name").ToString().Replace('"', ' ').Trim();
			int total_top_score = int.Parse(totalJsonTopList[i].GetField("score").ToString().Replace('"', ' ').Trim());
			int total_top_rank = int.Parse(totalJsonTopList[i].GetField("rank").ToString().Replace('"', ' ').Trim());

			SetTotalRanking(i + 1, total_top_name, total_top_chr, total_top_rank, total_top_score.ToString());
		}

		//top에 데이터가 3개에서 부족할 경우 이미지 변경
		if (totalJsonTopList.list.Count < 3)
		{
			for (int i = totalJsonTopList.list.Count; i < this.totalTopRankImg.Length; i++)
			{
				this.totalTopRankImg[i].SetActive(false);
				this.totalblankImg[i].SetActive(true);
			}
		}

		if (totalJsonRankData.GetField("win") != null)
		{
			//win의 값이 1이면 승리, -1이면 패배, 0이면 미승부
			int totalwin = Common.JsonToInt(totalrankdata, "win");

			// Here -1, the failure value, counts as a loss and sets gameResult to 0. Values of 0
			// or more count as a win and set it to 1.
			if (totalwin < 0)
			{
				this.totalResultImg[0].SetActive(true);
				this.totalResultImg[1].SetActive(false);
				this.totalAnimalResult.sprite = this.animalResultSpr[0];

				//게임 결과를 패배로 저장
				gameResult = 0;
			}
			else
			{
                this.totalResultImg[1].SetActive(true);
				this.totalResultImg[0].SetActive(false);
				this.totalAnimalResult.sprite = this.animalResultSpr[1];

				//게임결과를 승리로 저장
				gameResult = 1;

			}
		}

		// Showing total results replaces the exit button with totalRankBtn.
		this.rankingExitBtn.gameObject.SetActive(false);
		this.totalRankBtn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Follows the same rules as SetRanking, including the '#' cut, the sprite fallback and the
	/// rank-below-4 coloring, applied to the total arrays.
	/// </summary>
	public void SetTotalRanking(int index, string nick, int chr, int rank, string score)
	{
		if (this.totalNickText.Length <= index)
		{
			return;
		}

		this.totalNickText[index].text = Regex.Split(nick,"#")[0];

		//chr의 경우 캐릭터 - 큰 곳에 출력
		if (index == 0)
		{
			if (chr >= 0 && chr < chrSpr.Length)
			{
				totalChrImg[index].sprite = chrSpr[chr];
			}
			else
			{
				totalChrImg[index].sprite = chrSpr[0];
			}
		}
		else
		{
			if (chr >= 0 && chr < chrSpr.Length)
			{
				totalChrImg[index].sprite = smallchrSpr[chr];
			}
			else
			{
				totalChrImg[index].sprite = chrSpr[0];
			}
		}

		this.totalRankText[index].text = rank.ToString();
		this.totalScoreText[index].text = score;

		//본인일 경우 추가 색상 처리
		if (index == 0)
		{
			//0~3을 넘어가지 않으면 rank값에 해당되는 그림 3을 넘으면 0번 그림
			if (rank < 4)
			{
				this.totalMyRankImg.sprite = rankSpr[rank];
                this.totalRankText[index].color = this.rankColor[rank];
			}
			else
			{
				this.totalMyRankImg.sprite = rankSpr[0];
                this.totalRankText[index].color = this.rankColor[0];
			}
		}

	}
}
