namespace MatchThree.LocalizedTMProText.UI
{
    using FS.Controllers;
    using MatchThree.LocalizedTMProText.Controllers;
    using TMPro;
    using UnityEngine;
    /// <summary>
    /// Just allows for localization text coming from a spreadsheet file
    /// </summary>
    public class LocalizedTMProText : MonoBehaviour
    {
        #region Variables
        #region Public
        /// <summary>
        /// The code to pull
        /// </summary>
        public string code;
        #endregion
        #region Private
        /// <summary>
        /// The text we're setting
        /// </summary>
        private TextMeshProUGUI text;
        /// <summary>
        /// paragraph text reference
        /// </summary>
        public TextMeshProUGUI Text
        {
            get
            {
                // Found on first use and kept, so Start can reach the text before anything else
                // has set it.
                if (text == null)
                {
                    text = GetComponent<TextMeshProUGUI>();
                }

                return text;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Called before the first update
        /// </summary>
        private void Start()
        {
            // Runs in Start so the localization controller has already parsed its file in its own
            // Awake.
            Text.text = AbstractController<LocalizationDataController>.Instance[code];
        }
    }
}
