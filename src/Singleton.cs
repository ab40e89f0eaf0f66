/// <summary>
/// Only one instance of T is kept, made on first access. Unlike MonoSingleton it is a plain object,
/// so nothing in a scene can place a second copy; T still needs a public parameterless
/// constructor, and code that writes `new T()` itself gets a copy that is not the instance.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{

    protected abstract void Init();
    protected abstract void UnInit();

    private static T _instance = null;

    private static object _sysLock = new object();

    /// <summary>
    /// 唯一实例
    /// </summary>
    public static T Instance
    {
        get
        {
            // Init runs once, on the first read, before the instance is handed out.
            if (_instance == null)
            {
                lock (_sysLock)
                {
                    _instance = new T();
                    _instance.Init();
                }
            }

            return _instance;
        }
    }
}
