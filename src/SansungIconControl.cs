/*
 * Moves the player icon in local space with coroutines. IconMove walks to a position at iconSpeed
 * or returnSpeed, IconFly heads to sansungTarget at flySpeed, and StopIconMove shows the explosion
 * before resetting the icon. The corIconMove and corIconFly handles let each Set method stop the
 * running loop before it starts a new one. targetPosSave holds the current destination while a
 * loop runs and is zeroed on arrival; ArriveIconMove reads it to snap the icon forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SansungIconControl : MonoBehaviour
{
    public Transform playerIcon;
    public GameObject explo;
    public Transform origin;
    public Transform[] origins;
    public Transform sansungTarget;
    public float iconSpeed;
    public float flySpeed;
    public float returnSpeed;

    public IEnumerator corIconMove;
    public IEnumerator corIconFly;

    Vector3 targetPosSave;
    public Transform originPos;

    public void SetIconMove(Vector3 tPos)
    {
        if (corIconMove != null)
        {
            StopCoroutine(corIconMove);
        }
        if (corIconFly != null)
        {
            StopCoroutine(corIconFly);
            corIconFly = null;
        }
        corIconMove = IconMove(tPos, iconSpeed);
        StartCoroutine(corIconMove);
    }

    public void SetIconFly()
    {
        if (corIconMove != null)
        {
            StopCoroutine(corIconMove);
            corIconMove = null;
        }
        if (corIconFly != null)
        {
            StopCoroutine(corIconFly);
        }
        corIconFly = IconFly(sansungTarget.localPosition);
        StartCoroutine(corIconFly);
    }

    public void SetIconReturn(Vector3 tPos)
    {
        if (corIconMove != null)
        {
            StopCoroutine(corIconMove);
        }
        if (corIconFly != null)
        {
            StopCoroutine(corIconFly);
            corIconFly = null;
        }
        corIconMove = IconMove(tPos, returnSpeed);
        StartCoroutine(corIconMove);
    }

    /// <summary>
    /// State 0 snaps the icon to origins[btn]. State 2 snaps it to the saved destination, but only
    /// while one is set, because a loop that finished has zeroed it. Other states do nothing.
    /// </summary>
    public void ArriveIconMove(int state, int btn)
    {
        if (state == 0)
        {
            playerIcon.localPosition = origins[btn].transform.localPosition;
        }
        else if (state == 2)
        {
            if (targetPosSave != Vector3.zero)
            {
                playerIcon.localPosition = targetPosSave;
            }
        }
    }

    /// <summary>
    /// p picks the origin the icon returns to after the explosion. ResetPos runs in the corIconMove
    /// slot.
    /// </summary>
    public void StopIconMove(int p)
    {
        if (corIconMove != null)
        {
            StopCoroutine(corIconMove);
            corIconMove = null;
        }
        if (corIconFly != null)
        {
            StopCoroutine(corIconFly);
            corIconFly = null;
        }
        explo.SetActive(true);
        corIconMove = ResetPos(p);
        StartCoroutine(corIconMove);
    }

    /// <summary>
    /// The 0.8 second wait keeps the explosion visible before the icon jumps back to origin po. It runs
    /// as corIconMove, so a move, fly or return started meanwhile stops it and hides the explosion.
    /// </summary>
    public IEnumerator ResetPos(int po)
    {
        yield return new WaitForSeconds(0.8f);
        explo.SetActive(false);
        playerIcon.localPosition = origins[po].transform.localPosition;
    }

    public IEnumerator IconMove(Vector3 target, float sp)
    {
        explo.SetActive(false);
        targetPosSave = target;
        // MoveTowards lands exactly on target once the remaining distance fits in one step, so the
        // exact equality check ends the loop.
        while (playerIcon.localPosition != target)
        {
            Vector3 v_diff = (target - playerIcon.localPosition);
            float atan2 = Mathf.Atan2(v_diff.y, v_diff.x);
            // Subtracting 90 degrees turns the icon's up axis toward the target. A target straight
            // to the right gives atan2 0, so the z rotation is -90.
            playerIcon.localRotation = Quaternion.Euler(0, 0, atan2 * Mathf.Rad2Deg - 90);
            playerIcon.localPosition = Vector3.MoveTowards(playerIcon.localPosition, target, sp * Time.deltaTime);

            yield return null;
        }
        // Clearing the handle and the destination marks the move as done for the Set methods and
        // ArriveIconMove.
        corIconMove = null;
        targetPosSave = Vector3.zero;
    }

    /// <summary>
    /// Same loop as IconMove, but at flySpeed and tracked in corIconFly.
    /// </summary>
    public IEnumerator IconFly(Vector3 target)
    {
        explo.SetActive(false);
        targetPosSave = target;
        while (playerIcon.localPosition != target)
        {
            Vector3 v_diff = (target - playerIcon.localPosition);
            float atan2 = Mathf.Atan2(v_diff.y, v_diff.x);
            playerIcon.localRotation = Quaternion.Euler(0, 0, atan2 * Mathf.Rad2Deg - 90);
            playerIcon.localPosition = Vector3.MoveTowards(playerIcon.localPosition, target, flySpeed * Time.deltaTime);

            yield return null;
        }
        corIconFly = null;
        targetPosSave = Vector3.zero;
    }
}
