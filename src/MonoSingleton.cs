using UnityEngine;

/// <summary>
/// Only one instance of T is kept: one placed in a scene claims the slot in Awake and later copies
/// are removed.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{

    protected abstract void Init();
    protected abstract void UnInit();

    private static T _instance = null;

    private static object _sysLock = new object();

    private static string _name;

    /// <summary>
    /// 唯一实例
    /// </summary>
    public static T Instance
    {
        get
        {

            // Reading Instance before any Awake creates a new GameObject with T, so the first
            // access has to happen where creating objects is allowed. Adding T runs its Awake,
            // which claims the slot and calls Init.
            if (_instance == null)
            {
                lock (_sysLock)
                {
                    _instance = new GameObject(_name, typeof(T)).GetComponent<T>();
                    _instance.name = string.Format("[{0}]", typeof(T));
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            lock (_sysLock)
            {
                _instance = this as T;
                _instance.Init();
            }
        }
        else
        {
            // Only this component is removed and its GameObject stays, so a duplicate must not
            // hold other logic that expects to go with it.
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            UnInit();
            _instance = null;
        }
    }

    /// <summary>
    /// UnInit may run twice, here and again in OnDestroy, so it has to cope with being called
    /// again.
    /// </summary>
    void OnApplicationQuit()
    {
        UnInit();
        _instance = null;
    }
}
