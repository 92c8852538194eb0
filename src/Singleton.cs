/*
 * Gives each subclass a static Instance, found in the scene by type on first access and then
 * cached.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance {
        get {
            // A destroyed Unity object compares equal to null, so the lookup runs again after a
            // scene reload.
            if (instance == null) {
                instance = (T) FindObjectOfType(typeof(T));
            }

            return instance;
        }
    }

    void Start () {
		}
	
	  void Update () {
	  }
}
