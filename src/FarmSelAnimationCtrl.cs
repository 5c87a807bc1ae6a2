/*
 * Drives the pop-in and pop-out animations of the character selection screen and ends it by
 * requesting the game scene. Start collects every UiAnimationEditor by its AnimName, shrinks each
 * to zero scale, then opens the animal buttons. onAnimalUi chains callbacks: the animal buttons
 * pop first, then the frame and ready button if they are still hidden. Their Animators are enabled
 * only after the pops finish. offAnimalUi runs the reverse chain and, at its end, picks the next
 * scene from GamePlayer.selectGame.
 */
using CommonClasses;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FarmSelAnimationCtrl : MonoBehaviour{
    public UiAnimationEditor[] animalUi;
    public UiAnimationEditor readyBtnUi;
    public UiAnimationEditor chrFrame;
    public UiAnimationEditor voteResult;
    /// <summary>
    /// Holds the first instance to wake; any later copy destroys its own GameObject in Awake and
    /// returns before doing anything else.
    /// </summary>
    public static FarmSelAnimationCtrl instance;

    private void Awake() {
        if(instance == null){
            instance = this;
        } else if (instance != this) {
            DestroyImmediate(this.gameObject);
            return;
        }
    }

    // Use this for initialization
    void Start() {
        // The inspector array is replaced by ten empty slots, filled in the order
        // FindObjectsOfType returns the objects whose AnimName is animal.
        animalUi = new UiAnimationEditor[10];
        int num = 0;
        foreach (UiAnimationEditor u in FindObjectsOfType<UiAnimationEditor>()) {
            if (u.AnimName.Equals("animal")) {
                // Same as assigning animalUi[num] = u; zero scale hides the button until its
                // pop-in runs.
                animalUi.SetValue(u, num);
                animalUi[num].transform.localScale = Vector3.zero;
                num++;
            } else if (u.AnimName.Equals("readybtn")) {
                readyBtnUi = u;
                readyBtnUi.transform.localScale = Vector3.zero;
            } else if (u.AnimName.Equals("chrFrame")) {
                chrFrame = u;
                chrFrame.transform.localScale = Vector3.zero;
            }
        }
        onAnimalUi();
    }

    //================
    // 투표결과창
    //================

    /// <summary>
    /// 게임이 시작되면 이 메서드를 실행
    /// </summary>
    public void onVoteResult(){
        voteResult.popUpUiPlay();
    }
    /// <summary>
    /// The vote result closes with the flag pair (true, false), the same pair offAnimalUi uses to
    /// close panels, and the animal buttons reopen once it finishes.
    /// </summary>
    public void offVoteResult() {
        System.Action a = new System.Action(() => {
            onAnimalUi();
        });
        voteResult.executeMethodAfterPop(a, true, false);
    }

    //===========
    // UI
    //===========
    /// <summary>
    /// 캐릭터 UI가 나오게 합니다.
    /// </summary>
    public void onAnimalUi() {
        // Runs after the frame pops in: shows the name bar and, when the player already has a
        // character (user_char above -1), re-enables that character's model renderer and name
        // image.
        System.Action chrFrameAnim = new System.Action(()=> {
            SelectCharacterOnServer.instance.chrNameBar.enabled = true;
            if (GamePlayer.instance.user.user_char > -1) {
                SelectManager.instance.chrObj.enableObj(GamePlayer.instance.user.user_char);
                SelectManager.instance.chrName.enableObj(GamePlayer.instance.user.user_char);
            }
        });
        System.Action readyAnim = new System.Action(()=> {
            readyBtnUi.GetComponent<Animator>().enabled = true;
        });
        System.Action a = new System.Action(() => {
            // Zero scale on the ready button marks it as not yet shown, as Start leaves it, so
            // only then are the frame and ready button popped in with the opening pair (false,
            // true).
            if (readyBtnUi.transform.localScale == Vector3.zero) {
                chrFrame.executeMethodAfterPop(chrFrameAnim, false, true);
                readyBtnUi.executeMethodAfterPop(readyAnim, false, true);
            }

            for (int i = 0; i < animalUi.Length; i++) {
                animalUi[i].GetComponent<Animator>().enabled = true;
            }
        });
        // Element 0 runs the pop for the whole animalUi array, and callback a runs once that pop
        // is done.
        animalUi[0].executeMethodAfterPop(a, false, true, animalUi);
    }

    /// <summary>
    /// 캐릭터 UI가 사라지게 합니다.
    /// </summary>
    public void offAnimalUi() {
        // Animators are switched off first so they stop animating the buttons before the closing
        // pops begin.
        for (int i = 0; i < animalUi.Length; i++) {
            animalUi[i].GetComponent<Animator>().enabled = false;
        }
        readyBtnUi.GetComponent<Animator>().enabled = false;
        // A player with user_char -2 only has the vote result popped out before the scene switch.
        // Other players close the ready button, then the animal buttons, and only then switch
        // scenes.
        if (GamePlayer.instance.user.user_char == -2) {
            System.Action a = new System.Action(() => {
                // selectGame 2 loads Ep3Game, 1 loads Ep2Game, and any other value loads
                // FarmDefenseGame; the same mapping is repeated in PlayGame below.
                if (GamePlayer.instance.selectGame == 2) {
                    SceneController.instance.setNextScene("Ep3Game");
                }
                else if (GamePlayer.instance.selectGame == 1) {
                    SceneController.instance.setNextScene("Ep2Game");
                }
                else {
                    SceneController.instance.setNextScene("FarmDefenseGame");
                }
            });
            voteResult.executeMethodAfterPop(a, true, false);
        } else {
            System.Action PlayGame = new System.Action(() =>{
                if (GamePlayer.instance.selectGame == 2) {
                    SceneController.instance.setNextScene("Ep3Game");
                }
                else if (GamePlayer.instance.selectGame == 1) {
                    SceneController.instance.setNextScene("Ep2Game");
                }
                else {
                    SceneController.instance.setNextScene("FarmDefenseGame");
                }
            });
            // Nested callbacks set the order: the ready button closes first, its callback closes
            // the animal array, and that callback requests the scene.
            System.Action a = new System.Action(() => {
                animalUi[0].executeMethodAfterPop(PlayGame, true, false, animalUi);
            });
            readyBtnUi.executeMethodAfterPop(a, true, false);
            
        }
    }

}
