using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scenes the network asks for.
/// </summary>
public class LoadSceneManager : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
