/*
 * Shows one name image at a time from an inspector-assigned array. Awake hides every image and
 * clears the remembered index, and ChangeName hides the previously shown image before showing the
 * requested one.
 */
using UnityEngine;

public class CharacterName : MonoBehaviour
{
    public UnityEngine.UI.Image[] chrName;

    private int oldIndex;

    private void Awake()
    {
        oldIndex = -1;
        for (int i = 0; i < chrName.Length; i++)
        {
            chrName[i].enabled = false;
        }
    }

    public void ChangeName(int index)
    {
        if (oldIndex < 0)
        {
            if (index < 0)
            {
                return;
            }
            chrName[index].enabled = true;
        }
        else
        {
            chrName[oldIndex].enabled = false;
            chrName[index].enabled = true;
        }
        oldIndex = index;
    }

    public void enableObj(int index)
    {
        // These toggles leave oldIndex untouched, so a later ChangeName still hides the image it
        // last showed.
        chrName[index].GetComponent<UnityEngine.UI.Image>().enabled = true;
    }

    public void disableObj(int index)
    {
        chrName[index].GetComponent<UnityEngine.UI.Image>().enabled = false;
    }
}
