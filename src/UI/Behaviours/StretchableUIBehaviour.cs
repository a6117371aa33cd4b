/*
 * Gives a UI element a pop effect: Stretch sets an enlarged scale, and Update eases it back to the
 * scale captured at Start at strength units per second.
 */
using UnityEngine;
using UnityEngine.UI;
using MatchThree.Controllers;
namespace MatchThree.UI.Behaviours {
	public class StretchableUIBehaviour : MonoBehaviour {
		private bool isStretched;
		private Vector3 initialScale = Vector3.zero;
		[SerializeField]
		private float strength = 0.3f;
		[SerializeField]
		private float maxStretch = 2f;
		private void Start() {
			initialScale = transform.localScale;
		}
		private void Update() {
			Vector3 scale = transform.localScale;
			if (Vector3.Distance(transform.localScale, initialScale) > Mathf.Epsilon) {
				// From 1.2,1.2,1 back to 1,1,1 the distance is about 0.28, so at strength 0.3 the
				// return takes roughly 0.94 seconds.
				transform.localScale = Vector3.MoveTowards(transform.localScale, initialScale, strength * Time.deltaTime);
			}
		}
		public void Stretch() {
			Stretch(new Vector3(1.2f,1.2f,1));
		}
		public void Stretch(Vector3 newScale) {
			transform.localScale = newScale;
		}
	}
}
