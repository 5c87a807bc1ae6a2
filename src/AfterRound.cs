/*
 * Switches between the VR and phone interfaces so that only the chosen one is shown.
 */
using UnityEngine;

public class AfterRound : MonoBehaviour
{
    public GameObject vr; // VR UI
    public GameObject phone; // Phone UI

    public void IsVR(bool answer)
    {
        phone.SetActive(!answer);
        vr.SetActive(answer);
    }
}
