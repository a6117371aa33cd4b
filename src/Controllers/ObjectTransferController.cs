using System.Collections.Generic;
using FS.Controllers;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Keeps objects by key across scene loads, such as parsed level data for replays.
    /// </summary>
    public class ObjectTransferController : AbstractController<ObjectTransferController>
    {
        private Dictionary<string, object> objects = new Dictionary<string, object>();

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Null when nothing was put under the key.
        /// </summary>
        public object GetObject(string key)
        {
            object value;
            objects.TryGetValue(key, out value);
            return value;
        }

        public void PutObject(string key, object value)
        {
            objects[key] = value;
        }
    }
}
