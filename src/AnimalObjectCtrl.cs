using UnityEngine;

/// <summary>
/// Holds the scene references for the bush and up to ten animals.
/// </summary>
public class AnimalObjectCtrl : MonoBehaviour
{
    public GameObject bush; // 숲 게임 오브젝트
    public Transform viewTr; // 보고있는 시점 트랜스폼
    public Transform bushTr; // 정중앙 기준 트랜스폼
    public GameObject[] animals = new GameObject[10];
}
