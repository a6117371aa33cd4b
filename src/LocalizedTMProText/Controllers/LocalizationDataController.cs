using FS.Controllers;
using MatchThree.Managers;
namespace MatchThree.LocalizedTMProText.Controllers
{
    using UnityEngine;
    /// <summary>
    /// The controller that pulls string data from the asset
    /// </summary>
    public class LocalizationDataController : AbstractController<LocalizationDataController>
    {
        #region Inspector
        /// <summary>
        /// The localization file
        /// </summary>
        [SerializeField]
        private TextAsset file;
        #endregion
        /// <summary>
        /// Parses/retrieves entries from a .csv file
        /// </summary>
        private LocaleFileManager localeFileManager;
        /// <summary>
        /// Retrieve the localized string for a given code
        /// </summary>
        public string this[string code]
        {
            get
            {
                // Looked up by the device's language each time it is read, not once at load.
                return localeFileManager.GetString(Application.systemLanguage, code);
            }
        }
        /// <summary>
        /// Called when the controller is loaded
        /// </summary>
        protected override void Awake()
        {
            // The base Awake runs first so the controller is registered before the file is parsed.
            base.Awake();
            //Initiate Manager With Proper File and English as its default language
            localeFileManager = new LocaleFileManager(file, SystemLanguage.English);
            // The file is parsed here in Awake, so anything reading entries in Start or later sees
            // the parsed data.
            localeFileManager.ParseFile();
        }
    }
}
