/*
 * Fills one page of level-select buttons and slides the panel to a target position. Initialize
 * collects the buttons once. For each button it computes the level from the page, locks levels
 * beyond the stored maximum, sets the number and star sprite, and passes the level to the button's
 * select behaviour. Move stores a target and clears CanMove; Update steps anchoredPosition toward
 * that target and sets both flags back on arrival. A scroller can reassign Page and call
 * Initialize again to reuse the panel for another page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace MatchThree.UI.Behaviours
{
    using FS.Controllers;
    using MatchThree.Controllers;

    public class LevelPanelBehaviour : MonoBehaviour
    {
        [SerializeField]
        private int page = 0;

        [SerializeField]
        private int levelsPerPage = 6;

        [SerializeField]
        private string levelBtn = "Level_btn";

        [SerializeField]
        private int btnCount = 6;

        [SerializeField]
        private Sprite noStars;

        [SerializeField]
        private Sprite oneStar;

        [SerializeField]
        private Sprite twoStars;

        [SerializeField]
        private Sprite threeStars;

        [SerializeField]
        private Sprite lockImg;

        private RectTransform rectTransform;

        private PanelComponent[] components;

        private Vector2 moveTo;

        private bool isMoving;

        private bool canMove = true;

        public int Page
        {
            get { return page; }
            set { this.page = value; }
        }

        public int LevelsPerPage
        {
            get { return levelsPerPage; }
            set { levelsPerPage = value; }
        }

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }

                return rectTransform;
            }
        }

        public bool IsMoving
        {
            get { return isMoving; }
        }

        public bool CanMove
        {
            get { return canMove; }
        }

        public void Initialize()
        {
            isMoving = false;
            canMove = true;

            // A negative page, as to the left of the first page, leaves the buttons as they were;
            // the flags above are still reset.
            if (page < 0)
            {
                return;
            }

            // The button lookup runs only once; later calls just refill the cached entries.
            if (components == null)
            {
                components = new PanelComponent[btnCount];

                var idx = 0;

                // Buttons are searched two levels deep, as grandchildren named levelBtn. The
                // hierarchy must hold exactly btnCount of them: more overrun the array, and fewer
                // leave null entries for the loop below.
                foreach (Transform child in transform)
                {
                    foreach (Transform grandchild in child)
                    {
                        if (grandchild.name.Equals(levelBtn))
                        {
                            // The list can include the button's own Image; index 1 is taken as the
                            // stars image and 2 as the lock, so the child order matters.
                            var images = grandchild.GetComponentsInChildren<Image>();

                            components[idx].StarsImg = images[1];
                            components[idx].LockImg = images[2];
                            components[idx].LevelNumber = grandchild.GetComponentInChildren<TextMeshProUGUI>();
                            components[idx].Root = grandchild.gameObject;
                            components[idx].Button = grandchild.GetComponent<Button>();

                            idx++;
                        }
                    }
                }
            }
            
            var maxLvl = AbstractController<GameDataController>.Instance.GetMaxLevel();

            for (var i = 0; i < components.Length; i++)
            {
                // This copies the struct, but its members reference scene objects, so changes made
                // through them still apply.
                var component = components[i];
                // Level indices count from zero: page 2 with btnCount 6 gives levels 12 to 17,
                // labelled "13" to "18".
                var levelNumber = (page * btnCount) + i;

                // Locked buttons show no number; their Level is not read, since they can't be clicked.
                if (levelNumber > maxLvl)
                {
                    component.LevelNumber.text = string.Empty;
                    component.LockImg.gameObject.SetActive(true);
                    component.Button.interactable = false;
                }
                else
                {
                    component.Button.interactable = true;
                    component.LockImg.gameObject.SetActive(false);
                    component.LevelNumber.text = (levelNumber + 1).ToString();
                    component.Root.GetComponent<SelectLevelBtnBehaviour>().Level = levelNumber;
                }

                // Stars are set for locked buttons as well; any count other than 1, 2 or 3 shows
                // noStars.
                switch(AbstractController<GameDataController>.Instance.GetStars(levelNumber))
                {
                    case 1:
                        component.StarsImg.sprite = oneStar;
                        break;
                    case 2:
                        component.StarsImg.sprite = twoStars;
                        break;
                    case 3:
                        component.StarsImg.sprite = threeStars;
                        break;
                    default:
                        component.StarsImg.sprite = noStars;
                        break;
                }
            }
        }

        /// <summary>
        /// canMove defaults to false and stays so until Update sees the panel arrive.
        /// </summary>
        public void Move(Vector2 to, bool canMove = false)
        {
            this.moveTo = to;
            this.isMoving = true;
            this.canMove = canMove;
        }

        private void Start()
        {
            Initialize();
        }

        private void Update()
        {
            if(!isMoving)
            {
                return;
            }

            // Moves up to 100 units a frame, not scaled by frame time, until within 0.1 of the
            // target.
            if (Vector2.Distance(moveTo, RectTransform.anchoredPosition) > 0.1f)
            {
                RectTransform.anchoredPosition = Vector2.MoveTowards(RectTransform.anchoredPosition, moveTo, 100F);
                return;
            }

            // Arrival clears isMoving and restores canMove, whatever value Move was given.
            isMoving = false;
            canMove = true;
        }

        /// <summary>
        /// Holds the scene references of one level button found by Initialize.
        /// </summary>
        [System.Serializable]
        public struct PanelComponent
        {
            private Image starsImg;

            private TextMeshProUGUI levelNumber;

            private Image lockImg;

            private GameObject root;

            private Button button;

            public Button Button
            {
                get { return button; }
                set { button = value; }
            }

            public GameObject Root
            {
                get { return root; }
                set { root = value; }
            }

            public Image StarsImg
            {
                get { return starsImg; }
                set { starsImg = value; }
            }

            public Image LockImg
            {
                get { return lockImg; }
                set { lockImg = value; }
            }

            public TextMeshProUGUI LevelNumber
            {
                get { return levelNumber; }
                set { levelNumber = value; }
            }
        }
    }
}
