/*
 * Base for MonoBehaviour singletons that persist across scenes. Instance returns an existing T
 * found in the scene or creates a hidden, unsaved GameObject carrying T. Awake keeps the first
 * instance alive across scene loads and destroys any later copy.
 */
using UnityEngine;
/// <summary>
/// 标准Mono脚本 长期绑定到Hierarchy下的GameObject对象
/// </summary>
/// <typeparam name="T"></typeparam>
public class UnitySingleton<T> : MonoBehaviour where T : Component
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
                    GameObject obj = new GameObject();
                    _instance = (T)obj.AddComponent(typeof(T));
                    //隐藏游戏对象
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    obj.name = typeof(T).Name;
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
        // _instance == this holds when Instance already found this object before its Awake ran.
        if (_instance == null || _instance == this)
        {
            _instance = this as T;
        }
        else
        {
            // This duplicate was marked DontDestroyOnLoad above, but it is removed here, so only
            // the first instance survives.
            Destroy(this.gameObject);
        }
    }
}
