/*
 * instance is the last SceneLoader to wake; Load replaces the current scene, chosen by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader instance;

    private void Awake() {
        instance = this;
    }

    public void Load(string sceneName) {
        SceneManager.LoadScene(sceneName);
    }
}
