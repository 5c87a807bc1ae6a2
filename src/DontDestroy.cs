using UnityEngine;

// FindObjectsOfType< T >() : 지정된 타입의 모든 컴포넌트를 반환.
// DontDestroyOnLoad()     : 전달된 target이 파괴되지 않도록 하고 씬 전환에도 그대로 유지. scene을 change 할 때마다 배치. 분실 방지 역할.
public class DontDestroy : MonoBehaviour
{
    void Awake()
    {
        // The count includes this object, so more than one means a copy already persists, and the
        // newcomer is destroyed.
        if (FindObjectsOfType<DontDestroy>().Length > 1) {
            DestroyImmediate(this.gameObject);
        }
        else {
            DontDestroyOnLoadManager.DontDestroyOnLoad(this.gameObject);
        }

        // Never lock the screen
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
