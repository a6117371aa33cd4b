/*
 * Scrolls a UI element leftward at speed units per second. Once its x passes the parallaxStart
 * object, it jumps to the parallaxEnd position while keeping its own y, which gives an endless
 * loop.
 */
using FS.Behaviours;
using UnityEngine;
namespace MatchThree.UI.Behaviours {
	public class MovingUIParallaxBehaviour : AbstractMonoBehaviour {
		[SerializeField]
		private float speed;
		[SerializeField]
		private GameObject parallaxStart;
		[SerializeField]
		private GameObject parallaxEnd;
		private RectTransform ownRect;
		[SerializeField]
		private float movementToDragRatio = 0.3f;
		public RectTransform OwnRect {
			get {
				if (ownRect.IsNull())
					ownRect = GetComponent<RectTransform>();
				return ownRect;
			}
		}
		private void Update() {
			transform.Translate (Vector2.left * speed * Time.deltaTime);
			if (transform.position.x < parallaxStart.transform.position.x) {
				Vector3 pos = parallaxEnd.transform.position;
				pos.y = transform.position.y;
				transform.position = pos;
			}
		}
	}
}
