/*
 * Scrolls an Image's main texture offset for a parallax effect. Move turns a drag into a target
 * offset. Update eases the current offset toward that target, then keeps nudging the target
 * forward for a constant drift. The offset is written to the image's rendering material each
 * frame.
 */
using FS.Behaviours;
using UnityEngine;
using UnityEngine.UI;
namespace MatchThree.UI.Behaviours {
	public class UIParallaxBehaviour : AbstractMonoBehaviour {
		[SerializeField]
		private float speed;
		[SerializeField]
		private GameObject parallaxStart;
		[SerializeField]
		private GameObject parallaxEnd;
		private Vector3 originalPosition;
		private Image image;
		private RectTransform ownRect;
		private float currentSpeed;
		[SerializeField]
		private float movementToDragRatio = 0.3f;
		private Vector2 textureOffset = Vector2.zero;
		private Vector2 currentOffset = Vector2.zero;
		public Vector3 OriginalPosition {
			get {
				return originalPosition;
			}
			set {
				originalPosition = value;
			}
		}
		public RectTransform OwnRect {
			get {
				if (ownRect.IsNull())
					ownRect = GetComponent<RectTransform>();
				return ownRect;
			}
		}
		private void Start() {
			originalPosition = transform.position;
			image = GetComponent <Image>();
		}

        /// <summary>
        /// A rightward drag (positive x) catches up at ten times the base speed. The target shift
        /// is the drag as a fraction of screen width, times the ratio: 540 pixels on a 1080-wide
        /// screen at 0.3 gives 0.15.
        /// </summary>
        public void Move(Vector3 delta) {
            if (delta.x > 0) {
                currentSpeed = speed * 10;
            } else {
                currentSpeed = speed;
            }
            textureOffset.x = currentOffset.x + movementToDragRatio * delta.x / Screen.width;
		}
		private void Update() {
            currentOffset = Vector2.MoveTowards(currentOffset, textureOffset, currentSpeed * Time.deltaTime);
            // Within 0.01 of the target, the speed drops back to base and the target advances by
            // speed times frame time, so the offset never stops.
            if (Mathf.Abs(currentOffset.x - textureOffset.x) < 0.01f) {
                if (currentSpeed != speed) {
                    currentSpeed = speed;
                }
                textureOffset.x += currentSpeed * Time.deltaTime;
            }
			image.materialForRendering.SetTextureOffset ("_MainTex", currentOffset);
		}
	}
}
