/*
 * Drives a Sansung character's animator triggers and toggles its stun and apple objects. The
 * moving flag keeps the Run trigger from being sent again while the character is already moving.
 */
using UnityEngine;

public class SansungChrAnimControl : MonoBehaviour
{
    public Animator anim;
    bool moving;

    public Transform firePos;
    public GameObject shotEffect;

    public bool fire;

    public GameObject stunObj;
    public GameObject appleObj;

    public void OnMoveAnim()
    {
        // Repeated calls while already moving are ignored until OffMoveAnim clears the flag.
        if(moving)
        {
            return;
        }
        moving = true;
        if(anim != null)
        {
            anim.SetTrigger("Run");
        }
    }

    public void OffMoveAnim()
    {
        moving = false;
        if(anim != null)
        {
            anim.SetTrigger("Idle");
        }
    }

    public void OnStunObj(bool of)
    {
        stunObj.SetActive(of);
    }

    /// <summary>
    /// 사과 오브젝트 활성화 여부
    /// </summary>
    /// <param name="of">true 항목 비활성화, active 항목 활성화</param>
    public void OnAppleObj(bool of)
    {
        // Calls SetActive only when the requested state differs from the current one.
        if (appleObj.activeSelf != of)
            appleObj.SetActive(of);
    }
}
