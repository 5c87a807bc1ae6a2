using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the splash images in order once per app run: each is held for delayTime[i], then faded;
/// buttons stay locked until done.
/// </summary>
public class BlinkSplashImage : MonoBehaviour {

	public Image[] splashImgList;
	public float[] delayTime;
	/// <summary>
	/// delayTime, rate and conected must be at least as long as splashImgList.
	/// </summary>
	public float[] rate = {2,1.5f};
	public bool[] conected;
	bool[] startFade;
	float t; // 투명화음 시간

	private int imgOrder = 0;
	private Color imgColor;

	Button[] buttons;
	public static bool splashImgUsed = false;//인트로 스타트 화면이 한번만 출력되게 하기 위함.
	
	IEnumerator Start () {
		
		buttons = GameObject.FindObjectsOfType(typeof(Button)) as Button[];
		
		imgOrder = 0;
		
		// splashImgUsed is static and is set in OnDestroy, so later loads of the scene skip the
		// splash.
		if(splashImgUsed)
		{
			Destroy(this);
			yield break;
		}
		
		//스플래시로 인한 버튼 비활성
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].interactable = false;
		}

		//페이드 아웃이 종료되면 해당 이미지의 업데이트가 정지되는 문제를 해결하기 위한 bool 배열 생성
		startFade = new bool[splashImgList.Length];

		//원활한 이미지 전환을 쉽게하기위해 이미지 순서를 바꾼다.
		//예를 들어 2살로 시작하는 스플래시가 4살로 시작하는 스플래시의 위에 출력되도록한다.
		//sortingOrder가 아닌, 씬 이동 시 보여지는 시간에 차이가 생기는걸 막기 위해 하이라키창의 순서를 바꾼다.
		//또한 미사용 이미지는 비활성화 시킨다.		
		for(int i = 0; i < splashImgList.Length; i++)
		{			
			// Reversing the sibling order puts image 0 on top, so each next image is already drawn
			// beneath it.
			splashImgList[i].transform.SetSiblingIndex(splashImgList.Length-i-1);
			splashImgList[i].enabled = true;
			if(conected[i])
				continue;
			splashImgList[i].enabled = false;
		}

		imgOrder = 0;
		while (imgOrder<splashImgList.Length)
		{
			imgColor = splashImgList [imgOrder].color;
			imgColor.a = 1;
			splashImgList [imgOrder].color = imgColor;
			splashImgList[imgOrder].enabled = true;

			yield return new WaitForSeconds(delayTime[imgOrder]);

			startFade[imgOrder] = true;
			// Waits for the alpha to reach exactly 0, which fadeOut guarantees by clamping.
			yield return new WaitUntil(()=> splashImgList[imgOrder].color.a == 0);
			imgOrder++;
		}
		Destroy (this); // 다 활용한 후, 파괴
	}

	void OnDestroy()
	{			
		//비활성화되었던 이미지 원래대로
		for(int i = 0; i < splashImgList.Length; i++)
		{
			splashImgList[i].enabled = false;
		}

		//버튼 활성
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].interactable = true;
		}
		
		//불필요한 리소스를 릴리즈합니다.
		Resources.UnloadUnusedAssets();
		// 진입 화면 사용함
		splashImgUsed = true;		
	}

	//알파값이 지속적으로 낮아질 경우, 아래의 코루틴을 통해 이미지를 화면에서 지워질 수 있도록 한다.
	void Update () {
		if(startFade == null || imgOrder >= startFade.Length || !startFade[imgOrder])
			return;

		fadeOut();
	}

	//1만큼의 가시성이 낮아질 때까지 투명화 시킨다.
	//0이하로 투명화 되는 것을 막기 위해 (0.1이 0.00323처럼) 0이하로 떨어질 경우 0으로 설정한다.
	//알파값이 rate 아래로 떨어질 때, 페이드 코루틴을 모두 종료시킨다
	void fadeOut()
	{
		Color mColor;
		mColor = splashImgList [imgOrder].color;
		
		if (mColor.a > 0)
		{
			t += Time.smoothDeltaTime;
			// Alpha drops 0.01 every rate[i] seconds; with rate 2 a full fade takes about 100
			// steps, roughly 200 s.
			if(t >= rate[imgOrder])
			{
				imgColor = splashImgList [imgOrder].color;
				imgColor.a = imgColor.a - 0.01f;
				splashImgList[imgOrder].color = imgColor;
				t =0;
			}
		}
		else if(splashImgList [imgOrder].color.a != 0)
		{
			imgColor = splashImgList [imgOrder].color;
			imgColor.a = 0;
			splashImgList[imgOrder].color = imgColor;
			t= 0;
		}
		else
		{
			return;
		}       
	}
}
