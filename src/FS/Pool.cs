using System.Collections.Generic;
using FS.Controllers;

namespace FS
{
    /// <summary>
    /// Controller that keeps returned objects and hands them out again before creating new ones.
    /// ReturnObject may be called from the finalizer thread, hence the lock.
    /// </summary>
    public abstract class Pool<TSelf, T> : AbstractController<TSelf> where TSelf : Pool<TSelf, T>
    {
        private readonly Stack<T> free = new Stack<T>();

        protected abstract T CreateObject();

        public virtual T GetObject()
        {
            lock (free)
            {
                if (free.Count > 0)
                {
                    return free.Pop();
                }
            }
            return CreateObject();
        }

        public virtual void ReturnObject(T obj)
        {
            lock (free)
            {
                free.Push(obj);
            }
        }
    }

    public abstract class ListPool<P, T> : Pool<P, List<T>> where P : ListPool<P, T>
    {
    }
}
