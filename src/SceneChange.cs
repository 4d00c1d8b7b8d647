using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Loads scenes by build index, so menu buttons must pass the index from the build settings.
/// </summary>
public class SceneChange : MonoBehaviour
{
    public void ChangeScene(int sceneNumber)
    {
        //Load a scene
        SceneManager.LoadScene(sceneNumber);
    }

    public void QuitApp()
    {
        // Just quit the app
        Application.Quit();
    }
}
