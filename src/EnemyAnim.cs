/*
 * Maps enemy behaviour states onto Animator triggers. Each change method first records the new
 * state through aniChange, so a repeated request for the current state fires no trigger. Hide,
 * Stun and LongStun all use the Idle trigger. Come and Return share Run.
 */
using UnityEngine;

public class EnemyAnim : MonoBehaviour
{

    public Animator myAni;
    public Anim currentAnim;
    public enum Anim
    {
        Hide,
        Come,
        Eat,
        Return,
        Stun,
        LongStun
    }

    void Start()
    {
    }

    /// <summary>
    /// Returns true only when the state actually changes, so triggers are not queued again on every
    /// call.
    /// </summary>
    bool aniChange(Anim newAni)
    {
        if (currentAnim == newAni)
            return false;
        currentAnim = newAni;

        return true;
    }

    public void changeHide()
    {
        if (aniChange(Anim.Hide))
        {
            // Hide clears any pending Idle trigger before setting it, so only one Idle is queued.
            myAni.ResetTrigger("Idle");
            myAni.SetTrigger("Idle");
        }
    }

    public void changeCome()
    {
        if (aniChange(Anim.Come))
        {
            myAni.SetTrigger("Run");
        }
    }

    public void changeStun()
    {
        if (aniChange(Anim.Stun))
        {
            myAni.SetTrigger("Idle");
        }
    }

    public void changeLongStun()
    {
        if (aniChange(Anim.LongStun))
        {
            myAni.SetTrigger("Idle");
        }
    }

    public void changeReturn()
    {
        if (aniChange(Anim.Return))
        {
            myAni.SetTrigger("Run");
        }
    }

    public void changeEat()
    {
        if (aniChange(Anim.Eat))
        {
            myAni.SetTrigger("Eat");
        }
    }
}
