/*
 * Keeps at most one character object active from an inspector-filled array. Awake deactivates them
 * all, and ChangeView swaps the active one using the index remembered in oldIndex. RunObj sets the
 * Animator's Run trigger one end-of-frame later through a coroutine. enableObj and disableObj
 * toggle only the child skinned mesh renderer, without changing which object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterObj : MonoBehaviour
{
    /// <summary>
    /// The ten-slot default is replaced by whatever array the inspector serializes for this field.
    /// </summary>
    public GameObject[] chrObjs = new GameObject[10];

    private int oldIndex;

    private void Awake()
    {
        oldIndex = -1;
        for (int i = 0; i < chrObjs.Length; i++)
        {
            chrObjs[i].SetActive(false);
        }
    }

    public void ChangeView(int index)
    {
        Debug.Log("Character Index = " + index);

        if (oldIndex < 0)
        {
            if (index < 0)
            {
                return;
            }
            chrObjs[index].SetActive(true);
        }
        else
        {
            chrObjs[oldIndex].SetActive(false);
            chrObjs[index].SetActive(true);
        }
        oldIndex = index;
    }

    public void RunObj(int index)
    {
        Debug.Log("RUN");
        StartCoroutine(CorRunObj(index));
    }

    IEnumerator CorRunObj(int index) {
        yield return new WaitForEndOfFrame();
        chrObjs[index].GetComponent<Animator>().SetTrigger("Run");
    }

    public void enableObj(int index)
    {
        chrObjs[index].GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
    }

    public void disableObj(int index)
    {
        chrObjs[index].GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
    }
}
