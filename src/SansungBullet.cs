using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Repeatedly launches a bullet image upward from a target point until it touches a collider tagged
/// "Gauge". It then waits and launches again, until StopFireBullet ends the loop.
/// </summary>
public class SansungBullet : MonoBehaviour
{
    public Transform tr;
    public Image bulletImg;
    public bool fire;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Hiding the image is the signal that ends the flight loop in FireBullet.
        if (collision.transform.tag.Equals("Gauge"))
        {
            bulletImg.enabled = false; 
        }
    }

    public void StartFireBullet(Vector3 ta)
    {
        bulletImg.enabled = false;
        // Stops any earlier flight so that only one firing loop runs for this bullet.
        StopAllCoroutines();

        fire = true;
        StartCoroutine(FireBullet(true,ta));
    }

    /// <summary>
    /// 유탄 발사
    /// </summary>
    /// <param name="first">최초 발사 여부</param>
    /// <param name="target">공격 목표:T</param>
    /// <returns></returns>
    public IEnumerator FireBullet(bool first,Vector3 target)
    {
        tr.localPosition = target;
        Vector3 targetP = target;
        // The flight ends 500 units above the start point in local space.
        targetP.y += 500;

        float tt = 0;
        if (first)
        {
            // The first shot waits 2 s and later shots wait 0.5 s, with the image hidden during
            // the wait.
            yield return new WaitForSeconds(2f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        bulletImg.enabled = true;

        do
        {
            yield return null;
            // tt reaches 1 after 0.5 s. Lerp clamps, so the bullet then rests at the top until
            // something hides the image.
            tt += 2 * Time.deltaTime;
            tr.localPosition = Vector3.Lerp(target, targetP, tt);
        }
        while (bulletImg.enabled);

        // Each hit starts a new cycle from the same target, so the loop only ends through
        // StopFireBullet.
        StartCoroutine(FireBullet(false,target));
    }

    public void StopFireBullet()
    {
        fire = false;
        bulletImg.enabled = false;
        StopAllCoroutines();
    }
} 
