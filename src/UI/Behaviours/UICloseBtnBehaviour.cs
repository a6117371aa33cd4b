/*
 * Closes a panel in two steps: OnClose fires the Animator's Close trigger, and the panel is
 * deactivated only when OnWindowClosed is called.
 */
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using UnityEngine;
namespace MatchThree.UI.Behaviours {
	public class UICloseBtnBehaviour : AbstractMonoBehaviour {
		[SerializeField]
		private GameObject panelToClose;
		public void OnClose() {
			GetComponent<Animator> ().SetTrigger ("Close");
		}
		public void OnWindowClosed() {
			panelToClose.gameObject.SetActive (false);
		}
	}
}
