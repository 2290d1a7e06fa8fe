using System;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Flag: spawn the singleton on the GameObject named after its type when one exists.
    /// </summary>
    public sealed class ReuseGameObject
    {
    }

    /// <summary>
    /// Flag: the singleton is spawned on its own GameObject on first use, unless the scene holds one.
    /// </summary>
    public sealed class ShowInHierarchy
    {
    }

    /// <summary>
    /// Flag: the singleton lives in the scene's hierarchy and is never spawned; Instance is null until it awakes.
    /// </summary>
    public sealed class ShowInHierarchyNoSpawn
    {
    }

    /// <summary>
    /// Flag: the singleton is spawned on its own GameObject, kept out of the hierarchy's view.
    /// </summary>
    public sealed class HideInHierarchy
    {
    }

    /// <summary>
    /// A MonoBehaviour singleton on its own GameObject that survives scene loads.
    /// Instance finds the one in the scene or spawns it on first use.
    /// </summary>
    public abstract class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// One field per closed T, set by GetOrCreate or Awake.
        /// </summary>
        private static T instance;

        public static T Instance
        {
            // With no two-argument base, the flag is null, so a visible GameObject is spawned.
            get { return GetOrCreate(DeclaredFlag()); }
        }

        public static T GetInstance()
        {
            return Instance;
        }

        protected static T GetOrCreate(Type flag)
        {
            // Unity's == reports a destroyed instance as null, so it is looked up again.
            if (instance != null)
                return instance;

            instance = FindObjectOfType<T>();
            if (instance == null && flag != typeof(ShowInHierarchyNoSpawn))
            {
                GameObject go = flag == typeof(ReuseGameObject) ? GameObject.Find(typeof(T).Name) : null;
                if (go == null)
                    go = new GameObject(typeof(T).Name);
                if (flag == typeof(HideInHierarchy))
                    go.hideFlags = HideFlags.HideInHierarchy;
                instance = go.AddComponent<T>();
            }
            // ShowInHierarchyNoSpawn with nothing in the scene returns null here.
            if (instance != null)
                DontDestroyOnLoad(instance.gameObject);
            return instance;
        }

        private static Type DeclaredFlag()
        {
            // Walks base types, so a subclass of a singleton still finds its flag. HTTPClient's
            // parent yields ReuseGameObject.
            for (var type = typeof(T); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PersistentSingleton<,>))
                    return type.GetGenericArguments()[1];
            }
            return null;
        }

        protected virtual void Awake()
        {
            // A later copy, such as one in a reloaded scene, removes its whole GameObject and not
            // just the component.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }

    public abstract class PersistentSingleton<T, T2> : PersistentSingleton<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Hides the base Instance, passing T2 directly instead of searching base types.
        /// </summary>
        public new static T Instance
        {
            get { return GetOrCreate(typeof(T2)); }
        }

        public new static T GetInstance()
        {
            return Instance;
        }
    }
}
