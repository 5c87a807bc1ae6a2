/*
 * Public methods hide both story panels, or deactivate the game object carrying this component.
 */
using UnityEngine;

public class EndingBlindControl : MonoBehaviour {
    public GameObject StoryPnl;
    public GameObject endingStoryPnl;

    public void OffStoryPnl() {
        endingStoryPnl.SetActive(false);
        StoryPnl.SetActive(false);
    }

    public void OffBlind() {
        gameObject.SetActive(false);
    }
}
