/*
 * Fills a stun gauge while the component is enabled. The children of stunImg switch on one at a
 * time, each gaugeD = stunDelay / 18 seconds apart; disabling the component stops the fill and
 * hides them again. Awake disables the component, so toggling enabled starts and resets the gauge
 * through OnEnable and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StunGauge : MonoBehaviour
{
    public float stunDelay;

    private float gaugeD;
    private int cnt;

    public GameObject stunImg;
    public GameObject stunText;

    private void Awake() {
        stunText.SetActive(false);
        // For example, a stunDelay of 9 gives 0.5 seconds per segment.
        gaugeD = stunDelay / 18f;
        this.enabled = false;
    }

    // Start is called before the first frame update
    void Start() {
        stunText.GetComponent<UnityEngine.UI.Text>().text = Lean.Localization.LeanLocalization.GetTranslationText("StunGauge");
    }

    private void OnEnable() {
        cnt = 1;
        stunText.SetActive(true);
        stunImg.transform.GetChild(0).gameObject.SetActive(true);
        StartCoroutine(gaugeCnt());
    }

    IEnumerator gaugeCnt() {
        float ct = Time.time;
        do {
            yield return new WaitUntil(()=> Time.time - ct >= gaugeD);
            stunImg.transform.GetChild(cnt++).gameObject.SetActive(true);
            ct = Time.time;
        } while (Time.time - ct <= 5f);
    }

    private void OnDisable() {
        StopAllCoroutines();

        // cnt has advanced past every child shown so far, so this hides exactly the segments that
        // were switched on.
        for (int i = 0; i < cnt; i++) {
            stunImg.transform.GetChild(i).gameObject.SetActive(false);
        }
        stunText.SetActive(false);
    }
}
