/*
 * Handles press and release on numbered position buttons and drives the shared SocketButton.socket
 * state. Pressing an interactable button sends COME for that position, makes it the current button
 * and locks the others. Releasing the current button unlocks them and sends RETURN, unless another
 * press is waiting in btnSave. All input is ignored while CoStunIng is running. Every button's
 * object name must be an integer, because int.Parse turns it into currentBtn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonC : MonoBehaviour, IPointerDownHandler, IPointerUpHandler // 구현 필요한 인터페이스 작성
{
    Image img;
    Button btn;

    public Color32 upC32;
    public Color32 dwnC32;

    void Start()
    {
        img = GetComponent<Image>();
        btn = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SocketButton.socket.CoStunIng != null)
            return;
        
        if (btn.interactable)
            onClickProcess(this.gameObject.name);

        // A press on a locked button stores its name in btnSave. OnPointerUp then unlocks the
        // buttons but holds back RETURN until that press is released.
        if (!btn.interactable)
            SocketButton.socket.btnSave = this.gameObject.name;
    }

    public void onClickProcess(string pos)
    {
        if (!SocketButton.socket.newState.Equals("STUN") && pos != string.Empty)
        {
            SocketButton.socket.changeState(pos, "COME");
            SocketButton.socket.newState = "COME";
            SocketButton.socket.currentState = "COME";
            SocketButton.socket.currentBtn = int.Parse(this.gameObject.name);
            //   //현재 클릭되어있는 버튼 빼고 인터랙터블 잠그기
            SocketButton.socket.onLockButton();

            btn.interactable = true;
            img.color = dwnC32;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SocketButton.socket.CoStunIng != null)
            return;

        if (SocketButton.socket.btnSave.Equals(this.gameObject.name))
            SocketButton.socket.btnSave = string.Empty;

        // Only the release of the button recorded in currentBtn counts, and it does nothing during
        // STUN.
        if (!SocketButton.socket.newState.Equals("STUN") && SocketButton.socket.currentBtn.ToString().Equals(this.gameObject.name))
        {
            img.color = upC32;
            //   //버튼 인터랙트 여는것
            SocketButton.socket.returnButton();

            if (SocketButton.socket.btnSave.Equals(string.Empty) && !SocketButton.socket.newState.Equals("STUN"))
            {
                SocketButton.socket.changeState(this.gameObject.name, "RETURN");
                SocketButton.socket.currentBtn = -1;
            }
        }
    }
}
