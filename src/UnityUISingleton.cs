/*
 * Base for UI singletons built from prefabs. Instance first searches the scene for T. If none
 * exists, it instantiates SingletonPrefabs/<type name> under UICanvas in the book main scene or
 * under Canvas elsewhere, then adds T to the new object and names it after the type. Awake keeps
 * the first instance across scene loads and destroys later ones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 标准Mono脚本 长期绑定到Hierarchy下的GameObject对象
/// </summary>
/// <typeparam name="T"></typeparam>
public class UnityUISingleton<T> : MonoBehaviour where T : Component
{

    protected static T _instance;
    /// <summary>
    /// /获取实例
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance == null)
                {
                    Debug.Log("获取： " + typeof(T).Name);
                    // The canvas is chosen by comparing the active scene's name with EnumManager's
                    // name for Scenes.E_BookMain. GameObject.Find only returns active objects.
                    Transform uiCanvasTf= SceneManager.GetActiveScene().name == Singleton<EnumManager>.Instance.GetSceneName(Scenes.E_BookMain) ? GameObject.Find("UICanvas").transform : GameObject.Find("Canvas").transform;
                    GameObject singletonObj;
                    singletonObj = Instantiate(Resources.Load<GameObject>("SingletonPrefabs/" + typeof(T).Name), uiCanvasTf);

                    _instance = (T)singletonObj.AddComponent(typeof(T));
                    singletonObj.name = typeof(T).Name;
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Mono唤醒事件
    /// </summary>
    public virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Empty by default, so subclasses may override it.
    /// </summary>
    protected virtual void InitData()
    {

    }
}
