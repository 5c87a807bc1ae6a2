/*
 * Holds two Inspector-assigned GameObject references, stunObj and apple, for other scripts to
 * read.
 */
using UnityEngine;

public class AnimalChildObj : MonoBehaviour
{

    public GameObject stunObj;
    public GameObject apple;
}
