using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nickname button and change panel of the Connect screen, reached through a static instance set
/// in Awake.
/// </summary>
public class NickNameControl : MonoBehaviour
{
    public static NickNameControl instance;

    public GameObject nickChangePnl;
    public Button nickNameClick;

    void Awake()
    {
        instance = this;
    }
}
