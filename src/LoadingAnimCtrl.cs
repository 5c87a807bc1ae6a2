/*
 * Sets each animal Animator's Run trigger whenever this object is enabled.
 */
using UnityEngine;

public class LoadingAnimCtrl : MonoBehaviour {
  public GameObject[] animals = new GameObject[4];

  void OnEnable() {
    for (int i = 0; i < animals.Length; i++) {
      animals[i].GetComponent<Animator>().SetTrigger("Run");
    }
  }
}
