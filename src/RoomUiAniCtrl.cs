/*
 * Holds the room screen's UI animations as a scene singleton. Awake keeps the first instance and
 * destroys any duplicate object, then binds nickPnlAni to the UiAnimationEditor whose AnimName is
 * "nick". The error popup turns inputBlock on when it opens. offErrorUiAni turns it off only after
 * the pop animation finishes.
 */
using System;
using UnityEngine;

public class RoomUiAniCtrl : MonoBehaviour
{
    public static RoomUiAniCtrl instance;

    public UiAnimationEditor roomUiAni;

    public UiAnimationEditor roomError;

    public UiAnimationEditor nickPnlAni;

    public GameObject inputBlock;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        // Any UiAnimationEditor named "nick" replaces the serialized nickPnlAni; if several match,
        // the last one found wins.
        foreach(UiAnimationEditor uianim in FindObjectsOfType<UiAnimationEditor>())
        {
           if(uianim.AnimName.Equals("nick"))
            {
                nickPnlAni = uianim;
            }
        }
    }
    public void MoveNickNameBar()
    {
        // The nickname bar's target is read from NicknameViewer each time, so it follows that
        // anchor's current local position.
        nickPnlAni.arrivePos = NicknameViewer.instance.nickArrPos.localPosition;
        nickPnlAni.moveForwardUiPlay();
    }

    public void onErrorUiAni()
    {
        inputBlock.SetActive(true);
        roomError.popUpUiPlay();
    }
    public void offErrorUiAni()
    {
        Action execAct = () => {
            inputBlock.SetActive(false);
        };
        roomError.executeMethodAfterPop(execAct, true);
    }
}
