using UnityEngine;

/// <summary>
/// Base of the game's managers: the first object of a type in Awake becomes Instance, a second one
/// destroys its own object. Instance is null while no object exists; nothing is made on demand.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    // Unity's == treats a destroyed object as null, so a destroyed manager leaves Instance null
    // without an OnDestroy here (subclasses such as InputHandlerManager declare their own).
    public static T Instance { get { return instance != null ? instance : null; } private set { instance = value; } }

    // Awake sets my singleton logic
    public virtual void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
        }
    }
}
