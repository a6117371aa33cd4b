/*
 * OnClick only sets the Animator's "Close" trigger; the object is deactivated only when
 * OnWindowClosed is called.
 */
using FS.Behaviours;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class MaskBehaviour : AbstractMonoBehaviour
    {
        public void OnClick()
        {
            GetComponent<Animator>().SetTrigger("Close");
        }

        public void OnWindowClosed()
        {
            gameObject.SetActive(false);
        }
    }
}
