using UnityEngine;

namespace FS.Behaviours
{
    /// <summary>
    /// MonoBehaviour whose per-frame work is driven from outside through FrameUpdate.
    /// </summary>
    public abstract class AbstractMonoBehaviour : MonoBehaviour
    {
        public virtual void FrameUpdate()
        {
        }

        public virtual void OnUnBind()
        {
        }
    }
}
