/*
 * Drives the Unity view of one grid Cell. It binds the model, fires animator triggers for click,
 * slide, fall, fold and death, and starts movement by setting the base class fields moveTo or
 * moveToGO, useGravity and currentSpeed before StartMovement, whose callback runs on arrival.
 * Matching lowers the model's life and raises CellMatchedEvent. As a Poolable, Init registers the
 * cell with MovableObjectsController and hooks the Death animation, and Return unbinds and hides
 * it. The active flag is mirrored in the sprite renderer and the animator.
 */
using System;
using MatchThree.Board.Events;
using MatchThree.Controllers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;
using FS.Events;

namespace MatchThree.Behaviours
{
	public class UnityCellBehaviour : CellBehaviour, Poolable
	{
		// Animation triggers
		private const string SLIDE_START_TRIGGER = "SlideStart";
		private const string SLIDE_END_TRIGGER = "SlideEnd";
		private const string FALL_START_TRIGGER = "Fall";
		private const string FALL_END_TRIGGER = "Land";
		private const string CLICK_TRIGGER = "Click";

		/// <summary>
		/// Off-screen park position; UnitySpecialCellBehaviour moves hidden cells here.
		/// </summary>
		protected Vector2 farGalaxy = new Vector2(999f, 999f);
		/// <summary>
		/// Only the Death animation counts toward IsPlayingAnimations and so toward isCellBusy.
		/// </summary>
		private string[] ANIMATIONS_TO_CHECK = new string[] { "Death" };

		private int x;
		private int y;

		private PowerUpChildBehaviour powerUpChild;

		private SpriteRenderer spriteRenderer;
		protected bool isActive;

		protected Cell model;

		private UnityAnimationBehaviour unityAnimationBehaviour;

		public SpriteRenderer SpriteRenderer
		{
			get
			{
				// The lookup is cached once it finds a renderer; it is repeated while none is
				// found.
				if (spriteRenderer == null && gameObject != null)
				{
					spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
				}

				return spriteRenderer;
			}
		}

		public bool IsActive()
		{
			// A bound model makes the cell count as active even while it is hidden. The Move, Fall
			// and Fold methods in this class test the isActive field instead.
			return isActive || Model != null;
		}

		public Cell Model
		{
			get
			{
				return model;
			}

			set
			{
				model = value;
			}
		}

		protected UnityAnimationBehaviour AnimationBehaviour
		{
			get
			{
				if (unityAnimationBehaviour == null)
				{
					unityAnimationBehaviour = GetComponentInChildren<UnityAnimationBehaviour>();
				}
				return unityAnimationBehaviour;
			}
		}

		public override void Click()
		{
			AnimationBehaviour.SetAnimation(CLICK_TRIGGER);
		}

		public virtual void SetActive(bool active)
		{
			// Returning on no change skips redundant renderer and animator toggles.
			if (active.Equals(isActive))
			{
				return;
			}

			isActive = active;
			SpriteRenderer.enabled = active;

			AnimationBehaviour.EnableAnimator(active);
		}

		public override void Bind(Cell model)
		{
			this.model = model;

			// Only special models are forced visible; other models keep the current visibility.
			if (model.IsSpecial)
			{
				SetActive(true);
			}

			if (powerUpChild != null && model.IsSpecial)
			{
				powerUpChild.SetActive(true);
				AnimationBehaviour.SetAnimation("PowerUpSpawn");

				UnityAnimationBehaviour childAnimator = powerUpChild.UnityAnimationBehaviour;

				// Strategy types not listed leave the child animator unchanged.
				switch (model.CellSpecialType.Type)
				{
					case MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB:
						childAnimator.SetAnimation("horizontal");
						break;
					case MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB:
						childAnimator.SetAnimation("vertical");
						break;
					case MatchStrategy<Cell>.StrategyType.BOTH_AXIS:
						childAnimator.SetAnimation("two_axis");
						break;
				}
			}
		}

		private void SlideFinished()
		{
			AnimationBehaviour.SetAnimation(SLIDE_END_TRIGGER);
		}

		private void FallFinished()
		{
			AnimationBehaviour.SetAnimation(FALL_END_TRIGGER);
		}

		private void FoldFinished()
		{
			Match();
		}

		public override void Replace()
		{
			AnimationBehaviour.SetAnimation("Death");
		}

		public override void Match(bool force = false)
		{
			// isCellMatched treats a null model as matched, so an unbound cell returns here.
			if (IsMatched)
			{
				return;
			}

			if (powerUpChild != null)
			{
				powerUpChild.SetActive(false);
			}

			// Life is lowered before the event fires, so listeners see the new value.
			Model.Life--;
			EventManager.FireEvent(new CellMatchedEvent(Model));

			if (force)
			{
				SetActive(false);
			}
			else
			{
				// Without force, the cell stays visible until the Death-complete listener from
				// Init hides it.
				AnimationBehaviour.SetAnimation("Death");
			}
		}

		public override bool IsPlayingAnimations()
		{
			return AnimationBehaviour.IsPlayingAnimations(ANIMATIONS_TO_CHECK);
		}

		protected override bool isCellBusy()
		{
			// Moving, a pending move or a playing Death animation all keep the cell busy.
			return isMoving || shouldMove || IsPlayingAnimations();
		}

		protected override bool isCellMatched()
		{
            return Model == null || !Model.IsAlive;
		}

		public override void Move(Vector2 to)
		{
			if (!isActive)
			{
				return;
			}

			// SlideFinished plays SlideEnd on arrival, pairing with this trigger.
			AnimationBehaviour.SetAnimation(SLIDE_START_TRIGGER);

			moveTo = to;
			useGravity = false;
			currentSpeed = moveSpeed;
			StartMovement(SlideFinished);
		}

		public override void Move(GameObject to)
		{
			if (!isActive)
			{
				return;
			}

			AnimationBehaviour.SetAnimation(SLIDE_START_TRIGGER);

			moveToGO = to;
			useGravity = false;
			currentSpeed = moveSpeed;
			StartMovement(SlideFinished);
		}

		public override void Fall(Vector2 to)
		{
			if (!isActive)
			{
				return;
			}

			// Falls use gravity and fallSpeed; slides use moveSpeed without gravity.
			useGravity = true;
			moveTo = to;
			currentSpeed = fallSpeed;
			StartMovement(FallFinished);
		}

		public override void Fold(GameObject to)
		{
			if (!isActive)
			{
				return;
			}

			useGravity = true;
			moveToGO = to;
			currentSpeed = moveSpeed;
			// On arrival FoldFinished calls Match, so a folded cell is matched where it lands.
			StartMovement(FoldFinished);
		}

		public override void Highlight()
		{
			AnimationBehaviour.SetAnimation("Hint");
		}

		public override Cell GetModel()
		{
			return Model;
		}

		public override void UnBind()
		{
			// Runs OnUnBind while the model is still set, then clears it.
			OnUnBind();

            model = null;

			if (powerUpChild != null)
			{
				powerUpChild.SetActive(false);
			}
		}

		public void Return()
		{
			UnBind();
			SetActive(false);
		}

		public virtual void Init()
		{
			// Removing first keeps a re-initialised pooled cell from being registered twice.
			MovableObjectsController.Instance.RemoveBehaviour(this);
			MovableObjectsController.Instance.AddBehaviour(this);
			if (unityAnimationBehaviour == null)
			{
				unityAnimationBehaviour = GetComponentInChildren<UnityAnimationBehaviour>();
			}
			AnimationBehaviour.AddAnimationCompleteListener("Death", () =>
			{
				// A Death animation played by Replace on a live, unmatched model leaves the cell
				// visible; only matched or unbound cells are hidden.
				if (model != null && !model.IsMatched)
				{
					return;
				}
				SetActive(false);
			});

			if (powerUpChild == null)
			{
				// The power-up child is found by the child name "PowerUp"; cells without it skip
				// all power-up handling.
				Transform powerUpTransform = transform.Find("PowerUp");
				
				if (powerUpTransform != null)
				{
					powerUpChild = powerUpTransform.GetComponent<PowerUpChildBehaviour>();
				}
			}
		}

		public override int GetX()
		{
			return x;
		}

		public override int GetY()
		{
			return y;
		}

		public override void SetX(int x)
		{
			this.x = x;
		}

		public override void SetY(int y)
		{
			this.y = y;
		}
	}
}
