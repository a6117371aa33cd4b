/*
 * Routes alert strings to on-screen hint texts: MainAlert shows a message on the main text and
 * QuestAlert on the quest text, each through HintTextBehaviour.ShowText.
 */
using FS.Controllers;
using MatchThree.UI.Behaviours;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class InfoTextController : AbstractController<InfoTextController>
    {
        [SerializeField]
        private HintTextBehaviour mainInfoText;
        [SerializeField]
        private HintTextBehaviour questInfoText;
        [SerializeField]
        private HintTextBehaviour debug;

        public void MainAlert(string message)
        {
            mainInfoText.ShowText(message);
        }

        public void QuestAlert(string message)
        {
            questInfoText.ShowText(message);
        }
    }
}
