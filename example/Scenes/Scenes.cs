// The example's scene list: registers each scene builder with the engine stand-in in build order.
using UnityHost;

public static partial class Scenes {
	/// <summary>
	/// Set by the first RegisterAll call, so any later call returns at once and no scene is
	/// registered twice.
	/// </summary>
	static bool registered;

	public static void RegisterAll() {
		if (registered) return;
		registered = true;
		// Scenes are registered in the build order the trailing numbers give, 0 to 9. The scene
		// files' own headers cite these indices, for example FarmDefenseGame as 4 and
		// FarmDefenseScore as 5.
		Engine.RegisterScene("Start", Start);                           // 0
		Engine.RegisterScene("Main", Main);                             // 1
		Engine.RegisterScene("CreateRoom", CreateRoom);                 // 2
		Engine.RegisterScene("FarmDefenseCharsel", FarmDefenseCharsel); // 3
		Engine.RegisterScene("FarmDefenseGame", FarmDefenseGame);       // 4
		Engine.RegisterScene("FarmDefenseScore", FarmDefenseScore);     // 5
		Engine.RegisterScene("Ep2Game", Ep2Game);                       // 6
		Engine.RegisterScene("Ep3Game", Ep3Game);                       // 7
		Engine.RegisterScene("Ending", Ending);                         // 8
		Engine.RegisterScene("Connect", Connect);                       // 9
	}
}
