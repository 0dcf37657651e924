/// <summary>
/// Lazy singleton for plain classes. Instance builds T with new() on first access, and
/// double-checked locking lets only one thread create it. T needs a public parameterless
/// constructor and does not have to derive from this class.
/// </summary>
public abstract class Singleton<T> where T : new()
{
    /// <summary>
    /// 定义单例实例
    /// </summary>
    private static T _instance;
    /// <summary>
    /// 线程锁
    /// </summary>
    private static readonly object mutex = new object();
    /// <summary>
    /// T的单个实例
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (mutex)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }
            return _instance;
        }
    }

    protected Singleton()
    {

    }
}
