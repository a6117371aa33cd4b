/*
 * Variant for item cells. Match has no already-matched guard and does not touch a power-up child.
 * Bind always resets the animator and shows the cell. Movement fires no animation triggers and
 * passes no arrival callback, so a fold does not match the item on arrival. The active check uses
 * IsActive(), which is true whenever a model is bound. Fold runs without gravity here.
 */
using MatchThree.Board.Events;
using MatchThree.Grid.Models;
using UnityEngine;
using FS.Events;

namespace MatchThree.Behaviours
{
	public class UnityItemCellBehaviour : UnityCellBehaviour
	{
		public override void Match(bool force = false)
		{
			Model.Life --;
			EventManager.FireEvent(new CellMatchedEvent(Model));
			if (force)
			{
				SetActive(false);
			}
			else
			{
				AnimationBehaviour.SetAnimation("Death");
			}
		}

		public override void Bind(Cell model)
		{
			this.model = model;
			AnimationBehaviour.Reset();
			SetActive(true);
		}

		public override void Move(Vector2 to)
		{
			if (!IsActive())
			{
				return;
			}

			moveTo = to;
			useGravity = false;
			currentSpeed = moveSpeed;
			StartMovement(null);
		}

		public override void Move(GameObject to)
		{
			if (!IsActive())
			{
				return;
			}

			moveToGO = to;
			useGravity = false;
			currentSpeed = moveSpeed;
			StartMovement(null);
		}

		public override void Fall(Vector2 to)
		{
			if (!IsActive())
			{
				return;
			}

			useGravity = true;
			moveTo = to;
			currentSpeed = fallSpeed;
			StartMovement(null);
		}

		public override void Fold(GameObject to)
		{
			if (!IsActive())
			{
				return;
			}

			useGravity = false;
			moveToGO = to;
			currentSpeed = moveSpeed;
			StartMovement(null);
		}
	}
}
