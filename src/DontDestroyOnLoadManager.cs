using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every object it marks DontDestroyOnLoad, so DestroyAll can clear them before the app is
/// reset (LoadScene("Start")) or quit.
/// </summary>
public static class DontDestroyOnLoadManager
{
    private static List<GameObject> objects = new List<GameObject>();

    public static void DontDestroyOnLoad(GameObject target)
    {
        Object.DontDestroyOnLoad(target);
        objects.Add(target);
    }

    public static void DestroyAll()
    {
        foreach (GameObject obj in objects)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        objects.Clear();
    }
}
