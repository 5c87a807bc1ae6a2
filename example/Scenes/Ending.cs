// Scene Ending (build index 8): the story's last screen (StoryEnd). Its touch button shows once CommonServerMgr's
// blur blind and story loading panel are hidden (those live in the Main scene's managers), and opens CreateRoom.
using static Kit;

static partial class Scenes {
	public static void Ending() {
		var root = Obj("EndingCanvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		Img("EndingBg", r, "EndingBg");
		var se = Add<StoryEnd>(Obj("StoryEnd", r));
		se.touchBtn = Btn("TouchBtn", r, se.OnClickChangeRoomScene, "Touch to continue").gameObject;
		se.touchBtn.SetActive(false);
		root.SetActive(true);
	}
}
