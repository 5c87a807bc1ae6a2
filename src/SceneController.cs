/*
 * Scene-name constants plus a lazily created shared component that loads scenes by name and tracks
 * objects to destroy together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class SceneController : MonoBehaviour {

	static SceneController _instance;
    public const string Start = "Start";
    public const string Main = "Main";
    public const string Room = "CreateRoom";
    public const string Game1 = "FarmDefense";
    public const string Game2 = "Ep2Game";
    public const string Game3 = "Ep3Game";
    public const string CharSel = "Charsel";
    public const string InGame = "Game";
    public const string Score = "Score";

    public List<GameObject> dontdestroyObj= new List<GameObject>();

	/// <summary>
	/// Returns the cached instance, else one found in the scene, else a new GameObject carrying
	/// one; only a newly created instance is passed to DontDestroyOnLoadManager.
	/// </summary>
	public static SceneController instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (SceneController) FindObjectOfType(typeof(SceneController));
				if(_instance == null)
				{
					GameObject go = new GameObject();
					go.name = typeof(SceneController).ToString();
					_instance = (SceneController) go.AddComponent(typeof(SceneController));
                    DontDestroyOnLoadManager.DontDestroyOnLoad(_instance.gameObject);
                }
			}

			return _instance;
		}
	}

    public void setNextScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
    public void AddDontDetroyObj(GameObject d)
    {
        dontdestroyObj.Add(d);
    }
    /// <summary>
    /// Destroys each registered object still alive; destroyed entries compare equal to null in
    /// Unity and are skipped.
    /// </summary>
    public void allDestroyDontDestroyObj() //딜레이 생길 가능성 있음
    {
        foreach (GameObject ddo in dontdestroyObj)
        {
            if (ddo != null)
                Destroy(ddo);
        }
    }
}
