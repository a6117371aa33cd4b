/*
 * Pages the level select with three panels held as left, middle and right. A drag shifts all three
 * sideways from their resting positions by the pointer's offset since the press, and moves the
 * parallax layers by the pointer delta. On release, a swipe shorter than minSwipeLength, or one
 * past the first or last page, snaps the panels back. A longer swipe slides two panels one slot
 * over with Move and rotates the three references. The panel that leaves is jumped to the far side
 * and refilled with the next page. Pages start from the one holding the current level.
 */
using FS.Controllers;
using MatchThree.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MatchThree.UI.Behaviours
{
    public class LevelPanelScroll : MonoBehaviour,
        IPointerDownHandler,
        IPointerUpHandler,
        IDragHandler
    {
        [SerializeField]
        private LevelPanelBehaviour leftPanel;

        [SerializeField]
        private LevelPanelBehaviour rightPanel;

        [SerializeField]
        private LevelPanelBehaviour middlePanel;

        [SerializeField]
        private UIParallaxBehaviour[] parallaxes;

        [SerializeField]
        private int swipeSensitivity = 10;

        private Vector3 leftPosition;
        private Vector3 middlePosition;
        private Vector3 rightPosition;
        private RectTransform canvasRectTransform;
        private Vector2 dragOffset;
        private bool isTouchWithinDragArea;
        private int minSwipeLength;

        // Use this for initialization
        void Start()
        {
            leftPosition = leftPanel.RectTransform.localPosition;
            middlePosition = middlePanel.RectTransform.localPosition;
            rightPosition = rightPanel.RectTransform.localPosition;

            canvasRectTransform = GetComponentInParent<Canvas>().transform as RectTransform;
            // Integer division: a 1080-pixel screen with sensitivity 10 needs a 108-pixel swipe.
            minSwipeLength = Screen.width / swipeSensitivity;

            // Example: current level 13 with 6 levels per page gives pages 1, 2 and 3; on page 0
            // the left panel gets -1.
            var lastPage = GetLastPage();

            leftPanel.Page = lastPage - 1;
            middlePanel.Page = lastPage;
            rightPanel.Page = lastPage + 1;

            leftPanel.Initialize();
            middlePanel.Initialize();
            rightPanel.Initialize();
        }

        private void MoveParallaxes(Vector3 howFar)
        {
            foreach (var p in parallaxes)
            {
                p.Move(howFar);
            }
        }

        private int GetLastPage()
        {
            // Both values are ints, so the division already truncates before FloorToInt.
            return Mathf.FloorToInt(AbstractController<GameDataController>.Instance.GetCurrentLevel() / middlePanel.LevelsPerPage);
        }

        private int GetMaxPage()
        {
            var maxLevel = AbstractController<GameDataController>.Instance.GetMaxLevel();

            return Mathf.FloorToInt(maxLevel / middlePanel.LevelsPerPage);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Positive x means the pointer moved left of the press, towards later pages.
            var direction = eventData.pressPosition - ClampToWindow(eventData.position);
            Vector2 offset;
            isTouchWithinDragArea = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, eventData.position, eventData.pressEventCamera, out offset);

            if (isTouchWithinDragArea)
            {
                // Dragging is blocked to the right on the first page and to the left on the last
                // one.
                if (direction.x < 0.0f && middlePanel.Page == 0)
                {
                    return;
                }

                if (direction.x > 0.0f && middlePanel.Page == GetMaxPage())
                {
                    return;
                }

                // Offset is measured from the press point stored by OnPointerDown, and y is
                // dropped so panels slide only sideways. Each panel is set from its resting
                // position rather than moved by increments.
                var dragDirection = offset - dragOffset;
                dragDirection.y = 0.0f;
                leftPanel.RectTransform.localPosition = leftPosition + (Vector3)dragDirection;
                middlePanel.RectTransform.localPosition = middlePosition + (Vector3)dragDirection;
                rightPanel.RectTransform.localPosition = rightPosition + (Vector3)dragDirection;
                MoveParallaxes(eventData.delta);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, eventData.position, eventData.pressEventCamera, out dragOffset);

            if (!isTouchWithinDragArea)
            {
                return;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The flag holds the result of the most recent OnDrag.
            if (isTouchWithinDragArea == false)
            {
                return;
            }

            var eventPosition = ClampToWindow(eventData.position);
            var direction = eventData.pressPosition - eventPosition;

            if (Mathf.Abs(direction.x) < minSwipeLength)
            {
                ResetPositions();
                return;
            }

            if (direction.x > 0)
            {
                if (middlePanel.Page == GetMaxPage())
                {
                    ResetPositions();
                    return;
                }

                // The right panel slides into the middle and the middle one to the left. The old
                // left panel jumps to the right and gets the next page, so pages 1, 2, 3 become 2,
                // 3, 4.
                rightPanel.Move(middlePosition, false);
                middlePanel.Move(leftPosition, false);

                var tmpRight = leftPanel;

                leftPanel = middlePanel;
                middlePanel = rightPanel;
                rightPanel = tmpRight;

                rightPanel.RectTransform.localPosition = rightPosition;
                rightPanel.Page = middlePanel.Page + 1;
                rightPanel.Initialize();
            }
            else
            {
                if (middlePanel.Page == 0)
                {
                    ResetPositions();
                    return;
                }

                // Mirror of the case above: pages 2, 3, 4 become 1, 2, 3, with the old right panel
                // reused on the left.
                leftPanel.Move(middlePosition, false);
                middlePanel.Move(rightPosition, false);

                var tmpLeft = rightPanel;

                rightPanel = middlePanel;
                middlePanel = leftPanel;
                leftPanel = tmpLeft;

                leftPanel.RectTransform.localPosition = leftPosition;
                leftPanel.Page = middlePanel.Page - 1;
                leftPanel.Initialize();
            }
        }

        private void ResetPositions()
        {
            leftPanel.RectTransform.localPosition = leftPosition;
            middlePanel.RectTransform.localPosition = middlePosition;
            rightPanel.RectTransform.localPosition = rightPosition;
        }

        private Vector2 ClampToWindow(Vector2 position)
        {
            var corners = new Vector3[4];
            canvasRectTransform.GetWorldCorners(corners);

            var clampedPosition = position;
            // GetWorldCorners lists bottom-left, top-left, top-right and bottom-right, so x is
            // held between the left and right edges; y is left as it is.
            clampedPosition.x = Mathf.Clamp(clampedPosition.x, corners[0].x, corners[corners.Length - 1].x);

            return clampedPosition;
        }
    }
}
