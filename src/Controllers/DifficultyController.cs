/*
 * Raises difficulty from EASY to MEDIUM to HARD based on quest initialisation. Each time quests
 * are initialised, the first quest counts if its difficulty matches the current one. When the
 * count passes the current threshold, the difficulty goes up and the count resets. The stars are
 * then updated, and at HARD nothing more is counted.
 */
using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using UnityEngine;

namespace MatchThree.Controllers
{
	public class DifficultyController : AbstractController<DifficultyController>
	{
		private Quest.Difficulty currentDifficulty = Quest.Difficulty.EASY;
		[SerializeField] private DifficultyStarBehaviour[] stars;
		[SerializeField] int mediumThreshold = 10;
		[SerializeField] int hardThreshold = 15;
		private int questsAquiredOnCurrentDifficulty = 0;

		/// <summary>
		/// Holds only the EASY and MEDIUM thresholds; HARD returns early and is never looked up.
		/// </summary>
		private Dictionary<Quest.Difficulty, int> difficultyToThreshold = new Dictionary<Quest.Difficulty, int>();

		public Quest.Difficulty Difficulty
		{
			get
			{
				return currentDifficulty;
			}
		}

		void Start()
		{
			QuestsController.Instance.OnInitialize += OnQuestsInitialized;
			difficultyToThreshold.Add(Quest.Difficulty.EASY, mediumThreshold);
			difficultyToThreshold.Add(Quest.Difficulty.MEDIUM, hardThreshold);
		}

		private void OnDestroy()
		{
			QuestsController.Instance.OnInitialize -= OnQuestsInitialized;
		}

		public void OnQuestsInitialized(List<Quest> quests)
		{
			if (currentDifficulty.Equals(Quest.Difficulty.HARD))
			{
				return;
			}

			// Only the first quest is considered; an empty list throws here.
			Quest activeQuest = quests[0];

			if (currentDifficulty.Equals(activeQuest.QuestDifficulty))
			{
				questsAquiredOnCurrentDifficulty++;

				int currentThreshold = difficultyToThreshold[currentDifficulty];
				// The comparison is strict: with mediumThreshold 10, the eleventh matching quest
				// moves EASY to MEDIUM.
				if (questsAquiredOnCurrentDifficulty > currentThreshold)
				{
					IncreaseDifficulty();
				}
				UpdateStars();
			}
		}

		void IncreaseDifficulty() 
		{
			questsAquiredOnCurrentDifficulty = 0;
			InfoTextController.Instance.MainAlert("Difficulty increased");
			switch (currentDifficulty)
			{
				case Quest.Difficulty.EASY:
					currentDifficulty = Quest.Difficulty.MEDIUM;
					break;
				case Quest.Difficulty.MEDIUM:
					currentDifficulty = Quest.Difficulty.HARD;
					break;
			}
		}

		void UpdateStars()
		{
			// Lights stars up to the integer value of the difficulty enum, and never turns any
			// off.
			for(var i = 0; i < (int)currentDifficulty; i++)
			{
				stars[i].SetActive(true);
			}
		}
}
}
