/*
 * Reacts to matches of other cells. While active, the cell is subscribed to CellMatchedEvent. A
 * match on its own position, or a default-strategy match on an orthogonal neighbour, costs it one
 * life, raises SpecialCellMatchedEvent and plays Destroy. When Destroy finishes, the cell hides
 * itself, which unsubscribes it and parks it at farGalaxy.
 */
using System;
using MatchThree.Board.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;
using FS.Events;

namespace MatchThree.Behaviours
{
	public class UnitySpecialCellBehaviour : UnityCellBehaviour
	{
		private Action<CellMatchedEvent> onCellMatched;

		public override void Init()
		{
			// Init must run before SetActive(true) so that the handler exists when SetActive
			// subscribes it.
			onCellMatched = (CellMatchedEvent evnt) =>
			{
				SpecialCell model = this.Model as SpecialCell;

				if (
					!IsActive() ||
					model == null ||
					!model.IsAlive ||
					model.IsEmpty
				)
				{
					return;
				}

				Cell matchedCell = evnt.MatchedCell;

				bool isSelectedCell = Model.X == matchedCell.X && Model.Y == matchedCell.Y;
				// For a model at (3,4), matches at (2,4), (4,4), (3,3) and (3,5) qualify, but the
				// diagonal (4,5) does not.
				bool isCellMatchableFromDistance =
					(Mathf.Abs(Model.X - matchedCell.X) == 1 && Mathf.Abs(Model.Y - matchedCell.Y) == 0) ||
					(Mathf.Abs(Model.X - matchedCell.X) == 0 && Mathf.Abs(Model.Y - matchedCell.Y) == 1);

				// Solo pasa si estoy en les mismas coordenades que el matched o soc adjacent en vertical o horitzontal
				if (
					isSelectedCell ||
					(
						isCellMatchableFromDistance &&
						matchedCell.MatchInfo.Strategy.Type.TypeId == MatchStrategy<Cell>.StrategyType.DEFAULT
					)

				)
				{
					// Neighbour matches count only when the matched cell's strategy TypeId is DEFAULT;
					// its own position always counts.
					Model.Life--;
					EventManager.FireEvent(new SpecialCellMatchedEvent(model));
					Destroy();
				}
			};

			AnimationBehaviour.AddAnimationCompleteListener("Destroy", () =>
			{
				SetActive(false);
			});
		}

		public void Destroy()
		{
			AnimationBehaviour.SetAnimation("Destroy");		
		}

		/// <summary>
		/// Unlike the base version, this does not return early when the state is unchanged; each
		/// call re-subscribes or unsubscribes.
		/// </summary>
		public override void SetActive(bool active)
		{
			isActive = active;
			SpriteRenderer.enabled = active;
			AnimationBehaviour.EnableAnimator(active);

			if (active)
			{
				EventManager.Subscribe(onCellMatched);
			}
			else
			{
				EventManager.Unsubscribe(onCellMatched);
				transform.position = farGalaxy;
			}
		}

		void OnDestroy()
		{
			// Unsubscribing here stops the event manager from calling into a destroyed object.
			EventManager.Unsubscribe(onCellMatched);
		}
	}
}
