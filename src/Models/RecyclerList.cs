using System;
using FS;
using FS.Controllers;
using System.Collections.Generic;
using MatchThree.Controllers;

namespace MatchThree.Models
{
    /// <summary>
    /// List of T that hands itself back to pool P once it is finalized.
    /// </summary>
    public class RecyclerList <P, T> : List<T> where P : ListPool<P,T>
    {
        public RecyclerList(int size) : base(size)
        {
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at a time the collector chooses (the
        /// pool locks its store). Registered again, so a list handed out again recycles again.
        /// </summary>
        ~RecyclerList()
        {
            Clear();
            AbstractController<P>.Instance.ReturnObject(this);
            GC.ReRegisterForFinalize(this);
        }
    }
}
