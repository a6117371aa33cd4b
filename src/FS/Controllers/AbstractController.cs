using UnityEngine;

namespace FS.Controllers
{
    /// <summary>
    /// Singleton base for controllers: the first live instance to wake becomes Instance, and one
    /// destroyed with its scene is replaced by the next scene's.
    /// </summary>
    public abstract class AbstractController<T> : MonoBehaviour where T : AbstractController<T>
    {
        private static T instance;
        public static T Instance { get { return instance; } }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
        }
    }
}
