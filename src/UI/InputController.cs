/*
 * Reads input each frame unless IgnoreInput is set. Escape, which Android also reports for the
 * back button, moves the Android task to the background and quits the application on other
 * platforms. Touch handling uses only the first touch and is skipped while the level is paused.
 * Began stores the start point, and each Moved frame fires a ScreenSwipeEvent through
 * EventManager.
 */
using UnityEngine;
using FS.Events;
using FS.Controllers;
using MatchThree.UI.Events;
using MatchThree.Models;
using MatchThree.Controllers;

namespace MatchThree.UI
{
    /// <summary>
    /// Poll and send input events to the Event Manager
    /// </summary>
    public class InputController : AbstractController<InputController>
    {
        private Vector2 touchStartPosition;
        private bool ignoreInput;

        public bool IgnoreInput
        {
            get
            {
                return ignoreInput;
            }
            set
            {
                ignoreInput = value;
            }
        }

        void Update()
        {
            if (ignoreInput)
            {
                return;
            }

            // The Escape check comes before the pause check, so it also works while a level is
            // paused.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if(Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call<bool>("moveTaskToBack", true);
                }
                else
                {
                    Application.Quit();
                }
            }

            if (Input.touchCount == 0 || (LevelController.Instance != null && LevelController.Instance.IsPaused))
            {
                return;
            }

            Touch touch = new Touch();
            foreach (Touch intoTouch in Input.touches)
            {
                touch = intoTouch;
                break;
            }

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    touchStartPosition = touch.position;
                    break;
                case TouchPhase.Moved:
                    // Measured from the Began point, so one drag fires an event on every Moved
                    // frame, each carrying the whole offset so far.
                    Vector3 diff = touch.position - touchStartPosition;
                    if (Mathf.Abs(diff.x) > 0 || Mathf.Abs(diff.y) > 0)
                    {
                        Direction direction;

                        // The larger axis wins, and equal magnitudes count as horizontal: a diff
                        // of (30, -50) gives DOWN, and a diff of (40, 40) gives RIGHT.
                        bool isVertical = Mathf.Abs(diff.x) < Mathf.Abs(diff.y);

                        if (isVertical)
                        {
                            direction = diff.y > 0 ? Direction.UP : Direction.DOWN;
                        }
                        else
                        {
                            direction = diff.x > 0 ? Direction.RIGHT : Direction.LEFT;
                        }

                        EventManager.FireEvent<ScreenSwipeEvent>(new ScreenSwipeEvent(direction, touchStartPosition, touch.position));
                    }
                    break;
            }
        }
    }
}
