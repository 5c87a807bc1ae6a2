/*
 * Plays the start and end UI sequences of the Deokpo race screen. On start it zeroes the distance
 * gauge, shows the ready popup, and reveals the markers, speed text and speed buttons one after
 * another. At the end it shows a popup, requests the ranking, and runs a supplied callback once
 * the popup closes.
 */
using System.Collections;
using UnityEngine;

public class DeokpoAnimControl : MonoBehaviour
{
    public UiAnimationEditor readyAnim;
    public UiAnimationEditor endPopup;

    /// <summary>
    /// 0 : obstacle
    /// 1 : goal
    /// </summary>
    public GameObject[] markerAnim;
    public GameObject spdTAnim;
    
    private void Start()
    {
        // 거리 게이지 초기화
        DeokpoManager.instance.gauge.localScale = new Vector3(0f, 1f, 1f);
        OnReadyPopUp();

        StartCoroutine(GaugeStartLoading());
    }

    /// <summary>
    /// Reveals the obstacle marker, the goal marker, the speed text and then both speed buttons,
    /// 0.25 s apart.
    /// </summary>
    public IEnumerator GaugeStartLoading()
    {
        markerAnim[0].SetActive(true);
        yield return new WaitForSeconds(0.25f);
        markerAnim[1].SetActive(true);
        yield return new WaitForSeconds(0.25f);
        spdTAnim.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        DeokpoManager.instance.spdDownBtn.gameObject.SetActive(true);
        DeokpoManager.instance.spdUpBtn.gameObject.SetActive(true);
    }

    public void OnReadyPopUp()
    {
        readyAnim.popUpUiPlay();
    }
    public void OnEndPopup(System.Action end)
    {
        endPopup.popUpUiPlay();
        StartCoroutine(OnEndPopDown(1.5f, end));
    }
    /// <summary>
    /// DeokpoManager.EndSign passes the scene change here as ed. It runs about 3.5 s after
    /// OnEndPopup: 1.5 s before the ranking request and 2 s after it.
    /// </summary>
    public IEnumerator OnEndPopDown(float time, System.Action ed)
    {
        yield return new WaitForSeconds(time);

        CommonServerMgr.instance.EmitGetRanking();
        yield return new WaitForSeconds(2f);

        endPopup.executeMethodAfterPop(ed, true, false);
    }
}
