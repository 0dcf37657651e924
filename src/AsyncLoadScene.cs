/*
 * Starts an asynchronous load of the scene that EnumManager names for Scenes.E_BookMain, each time
 * LoadScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading 场景组件：异步加载电子课本主场景
/// </summary>
public class AsyncLoadScene : MonoBehaviour
{
    public void LoadScene()
    {
        SceneManager.LoadSceneAsync(Singleton<EnumManager>.Instance.GetSceneName(Scenes.E_BookMain));
    }
}
