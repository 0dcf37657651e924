/*
 * Scene-bound variant of the MonoBehaviour singleton. Instance finds or creates T the same way as
 * UnitySingleton. Awake neither calls DontDestroyOnLoad nor destroys duplicates; it only records
 * the first instance. Once a found object is destroyed with its scene, it compares equal to null
 * in Unity, so the next Instance call searches again.
 */
using UnityEngine;
/// <summary>
/// 不长期绑定到Hierarchy对象中
/// </summary>
/// <typeparam name="T"></typeparam>
public class UnitySingletonInScene<T> : MonoBehaviour where  T : Component
{
    protected static T _instance;
    /// <summary>
    /// 获取实例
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
       
        // Later copies stay alive but are never recorded as the instance.
        if (_instance == null)
        {
            _instance = this as T;
        }
    }

}
