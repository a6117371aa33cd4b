/*
 * Hides a panel after running one stored close callback. Registering a new callback replaces the
 * old one, and one must be registered before OnClose runs.
 */
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class CloseAwarePanel : MonoBehaviour
    {
        public delegate void CloseAction();

        private CloseAction closeAction;

        public void OnClose(CloseAction closeAction)
        {
            this.closeAction = closeAction;
        }

        public void OnClose()
        {
            closeAction();
            gameObject.SetActive(false);
        }
    }
}
