/*
 * Plays the Sansung game's ready and end popups and fills the wall-health display one point at a
 * time. Each point up to the count of vrHpPoint images gets the filled sprite; beyond that, a "+n"
 * label counts the extra points. The end sequence waits, requests the ranking, and then runs the
 * caller's action when the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SansungAnimControl : MonoBehaviour
{
    public UiAnimationEditor readyPopup;
    public UiAnimationEditor endPopup;

    public GameObject btns;

    public Image[] fallGauge;
    public GameObject fallGaugeObj;
    private IEnumerator corFallDeley;

    private void Start()
    {
        OnReadyPop();
    }
    
    /// <summary>
    /// 벽 체력 시작 UI
    /// </summary>
    public IEnumerator GaugeStartLoading(float time)
    {
        // Waits until the manager reports a positive wall health, then lights one point every 0.05
        // s.
        yield return new WaitUntil(() => SansungManger.instance.wallHealth > 0f);
        for(int i = 0;i<SansungManger.instance.wallHealth;i++)
        {
            yield return new WaitForSeconds(0.05f);
            if (SansungManger.instance.vrHpPoint.Count > i)
            {
                SansungManger.instance.vrHpPoint[i].sprite = SansungManger.instance.hpPointSpr[2];
            }
            else
            {
                if(!SansungManger.instance.hpMorePointText.gameObject.activeSelf)
                {
                    SansungManger.instance.hpMorePointText.gameObject.SetActive(true);
                }
                // Counts the points beyond the tenth. For example, with wallHealth 13 and ten
                // images, the label ends at "+3".
                SansungManger.instance.hpMorePointText.text = "+" + (i - 10 + 1);
            }
        }
    }

    public void OnReadyPop()
    {
        readyPopup.popUpUiPlay();
    }
    public void OnEndPopup(System.Action end)
    {
        endPopup.popUpUiPlay();
        StartCoroutine(OnEndPopDown(1.5f, end));
    }
    /// <summary>
    /// Runs the action 3.5 s after OnEndPopup: 1.5 s until the ranking request, then 2 s more.
    /// </summary>
    public IEnumerator OnEndPopDown(float time, System.Action ed)
    {
        yield return new WaitForSeconds(time);

        CommonServerMgr.instance.EmitGetRanking();
        yield return new WaitForSeconds(2f);

        endPopup.executeMethodAfterPop(ed, true, false);
    }

    public void GaugeLoading()
    {
        StartCoroutine(GaugeStartLoading(0.5f));
    }
}
