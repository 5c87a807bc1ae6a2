/*
 * Parses the GameObject name, split on underscores, into an index and name; for example "7_Rabbit"
 * gives 7 and "Rabbit". Clicks go to SelectManager unless its isReady equals 1.
 */
using UnityEngine;

public class SelectableCharacter : MonoBehaviour
{
    public int chrIndex;
    public string chrName;

    private void Awake()
    {
        chrIndex = -1;
        chrName = string.Empty;

        string[] split = this.gameObject.name.Split('_');
        chrIndex = int.Parse(split[0]);
        chrName = split[1];
    }

    public void SelectThisCharacter()
    {
        if (SelectManager.instance.isReady == 1) {
            return;
        }
        Debug.Log("Selected Character : " + chrName);
        SelectManager.instance.startChangeChr(chrIndex);
    }
}
