/*
 * Shows the touch button one second after the common server manager's blur blind and story loading
 * panel are both hidden, or after two seconds when that manager is absent. The button's click
 * handler loads the CreateRoom scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryEnd : MonoBehaviour {
	public GameObject touchBtn;
	public void Start() {
		StartCoroutine(CheckBlindActiveSelf());      //블라인드체크
	}

	public void OnClickChangeRoomScene() {
		SceneManager.LoadScene("CreateRoom");
	}

    IEnumerator CheckBlindActiveSelf() {//블라인드체크
        if (CommonServerMgr.instance != null) {
            yield return new WaitUntil(() => {
                return !CommonServerMgr.instance.blurBlind.activeSelf && !CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.activeSelf;});
            yield return new WaitForSeconds(1f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        touchBtn.SetActive(true);
    }
}
