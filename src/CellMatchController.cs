/*
 * Turns cell matches into sound. Each qualifying default-strategy match queues one note, up to
 * maxSimultaneousSounds. Update plays queued notes one per frame, at least delayBetweenNotes
 * seconds apart, while special-cell matches play the ice-break sound at once. Start subscribes
 * both handlers and CleanUp removes them.
 */
using System;
using FS.Controllers;
using FS.Events;
using MatchThree.Behaviours;
using MatchThree.Board.Events;
using MatchThree.Controllers;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;

public class CellMatchController : AbstractController<CellMatchController>
{
	[SerializeField] private int maxSimultaneousSounds = 3;
	[SerializeField] private float delayBetweenNotes = 0.1f;

	private float lastPlayTime;
	[SerializeField] private Transform moveTo;
	private Action<CellsMatchedEvent> onCellMatch;
	private Action<SpecialCellMatchedEvent> onSpecialCellMatch;
	private int soundsToPlay;

	void Start()
	{
		onCellMatch = (CellsMatchedEvent evnt) =>
		{
			// Matches started by delivery or colored cells add no note.
			if (
				evnt.MatchInfo.MatchInitiator.IsDelivery ||
				evnt.MatchInfo.MatchInitiator.IsColored
			)
			{
				return;
			}

			if (!evnt.MatchInfo.Strategy.Type.Equals(MatchStrategy<Cell>.StrategyType.DEFAULT_STRATEGY))
			{
				return;
			}

			// The clamp caps the backlog: with a cap of 3, five quick matches play only three
			// notes.
			soundsToPlay = Mathf.Clamp(soundsToPlay + 1, 0, maxSimultaneousSounds);
		};

		onSpecialCellMatch = (SpecialCellMatchedEvent evnt) =>
		{
			AudioController.Instance.PlayIceBreak();
		};

		EventManager.Subscribe(onSpecialCellMatch);
		EventManager.Subscribe(onCellMatch);
	}

	void Update()
	{
		// lastPlayTime starts at 0, so the first note waits until delayBetweenNotes has passed
		// since level load.
		if (soundsToPlay > 0 && Time.timeSinceLevelLoad - lastPlayTime > delayBetweenNotes)
		{
			AudioController.Instance.PlayRandomNote();
			lastPlayTime = Time.timeSinceLevelLoad;
			soundsToPlay--;
		}
	}

	public void CleanUp()
	{
		EventManager.Unsubscribe(onCellMatch);
		EventManager.Unsubscribe(onSpecialCellMatch);
	}
}
