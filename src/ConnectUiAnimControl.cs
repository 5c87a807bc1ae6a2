/*
 * Drives the connect screen's panel transitions. Each public method blocks input with clickblock,
 * starts UiAnimationEditor plays, and hands a callback to connectPnlAnim or roomErrorAnim that
 * lifts the block or hides a panel once the animation reports completion. Shared objects are read
 * from ConnectManager.instance and NickNameControl.instance, so those must exist before any of
 * these methods run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConnectUiAnimControl : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject at once and stops there.
    /// </summary>
    public static ConnectUiAnimControl instance;

    public UiAnimationEditor connectPnlAnim;
    public UiAnimationEditor nicknameAnim;
    public UiAnimationEditor sunAnim;
    public UiAnimationEditor sansungAnim;
    public UiAnimationEditor deokpoAnim;

    public UiAnimationEditor roomErrorAnim;

    public GameObject logo;
    public GameObject creaditsBtn;
    public GameObject clickblock;

    public GameObject[] title;

    public GameObject errorPnl;
    public Text errorText;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    /// <summary>
    /// Leaves the start panel. The title image is reparented under startPanel, so it is hidden
    /// along with that panel when the callback deactivates it. The room number input and connect
    /// button appear only after the move ends.
    /// </summary>
    public void StartMoveConnectPnl()
    {
        clickblock.SetActive(true);
        ConnectManager.instance.titleImage.parent = ConnectManager.instance.startPanel.transform;
        logo.SetActive(false);
        creaditsBtn.SetActive(false);
        sunAnim.moveForwardUiPlay();
        NickNameControl.instance.nickNameClick.interactable = false;

        Action action = () => {
            connectPnlAnim.backupStartPos = Vector3.zero;
            ConnectManager.instance.startPanel.SetActive(false);
            ConnectManager.instance.roomNumIn.gameObject.SetActive(true);
            ConnectManager.instance.connectBtn.gameObject.SetActive(true);
            clickblock.SetActive(false);
        };

        connectPnlAnim.executeMethodAfterMove(action);
    }

    /// <summary>
    /// sel picks the side. 0 sets arrivePos one canvas width to the right (a width of 1080 gives
    /// (1080,0,0)) and plays sansungAnim; 1 sets it one width to the left and plays deokpoAnim. Any
    /// other value keeps the previous arrivePos and plays neither, but the callback still activates
    /// title[sel].
    /// </summary>
    public void SelectMoveConnectPnl(int sel)
    {
        clickblock.SetActive(true);

        Action action = () => {
            clickblock.SetActive(false);
            title[sel].SetActive(true);
        };

        if (sel == 0)
        {
            connectPnlAnim.arrivePos = new Vector3(ConnectManager.instance.canvas.sizeDelta.x, 0, 0);
            sansungAnim.moveForwardUiPlay();
        }
        else if(sel == 1)
        {
            connectPnlAnim.arrivePos = new Vector3(-ConnectManager.instance.canvas.sizeDelta.x, 0, 0);
            deokpoAnim.moveForwardUiPlay();
        }

        connectPnlAnim.executeMethodAfterMove(action);
        ConnectManager.instance.StopAutoScroll();
    }

    /// <summary>
    /// Plays the reverse animation of whichever side panel is active and clears and re-enables the
    /// room number input. clickblock is lifted only in the move callback.
    /// </summary>
    public void RoomExitMoveConnectPnl()
    {
        clickblock.SetActive(true);
        ConnectManager.instance.roomNumIn.interactable = true;
        ConnectManager.instance.roomNumIn.text = string.Empty;

        if (ConnectManager.instance.sansungPnl.activeSelf)
        {
            sansungAnim.moveUiReversePlay();
        }

        if (ConnectManager.instance.deokpoPnl.activeSelf)
        {
            deokpoAnim.moveUiReversePlay();
        }

        Action action = () => {
            clickblock.SetActive(false);
        };

        connectPnlAnim.executeMethodAfterMove(action ,false, true);
    }

    public void OnErrorRoomMsg(string msg)
    {
        errorPnl.SetActive(true);
        // An empty message keeps the text already in errorText.
        if (!msg.Equals(string.Empty))
        {
            errorText.text = msg;
        }

        roomErrorAnim.popUpUiPlay();
    }

    /// <summary>
    /// errorPnl stays active until the pop animation calls back.
    /// </summary>
    public void OffErrorRoomMsg()
    {
        Action action = () => {
            errorPnl.SetActive(false);
        };

        roomErrorAnim.executeMethodAfterPop(action ,true);
    }
}
