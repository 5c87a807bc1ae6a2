/*
 * Maps serial numbers to an episode index through three static lists, and flags the serial numbers
 * that belong to story mode. The static constructor fills the lists, and gameList builds its
 * dictionary from them on first read.
 */
using System.Collections.Generic;

public class GameName {

	public enum Name {
		FarmDefense,
		FarmEp2,
		FarmEp3,
		/// <summary>
		/// Story shares the value 0 with FarmDefense.
		/// </summary>
		Story = FarmDefense
	}
	private static List<int> gameEp1;
	private static List<int> gameEp2;
	private static List<int> gameEp3;
	public static Dictionary<int, List<int>> _gameList;

	private static List<int> storyModeNum;

	public static Dictionary<int, List<int>> gameList {
		get {
			if (_gameList == null) {
				_gameList = new Dictionary<int, List<int>>();
				_gameList.Add(0, gameEp1);
				_gameList.Add(1, gameEp2);
				_gameList.Add(2, gameEp3);
			}
			return _gameList;
		}
		set {
			_gameList = value;
		}
	}

	static GameName() {
		gameEp1 = new List<int>();
		gameEp1.Add(0);
		gameEp1.Add(6);    //연결1/2/3페이지jpg 번호
		gameEp1.Add(9);    //연결2/2/3페이지jpg 번호

        gameEp2 = new List<int>();
        gameEp2.Add(4);    //로딩bg jpg 번호넣기
        gameEp2.Add(7);

        gameEp3 = new List<int>();
		gameEp3.Add(5);
		gameEp3.Add(8);    //연결8/2/3페이지jpg 번호

		_gameList = null;

		storyModeNum = new List<int>();
		storyModeNum.Add(9);
	}

	/// <summary>
	/// Returns the key of the first list that contains serNum, or -1 if none does; for example, 7
	/// is in the list at key 1, so the result is 1.
	/// </summary>
	public static int GetGameNumber(int serNum) {
		int res = -1;
		for(int i = 0; i < gameList.Count; i++) {
			if (gameList[i].Contains(serNum)) {
				res = i;
				break;
			}
		}
		return res;
	}
	public static bool GetMode(int sernum) {
		bool res = false;
		if (storyModeNum.Contains(sernum)) {
			res = true;
		}
		return res;
	}
}
