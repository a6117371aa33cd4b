/*
 * Drives a boss opponent. It counts swap events, and once enough moves have built up while the
 * animations, grid and quests are idle, it picks a destroy or freeze skill, casts it on the
 * quest's target type and plays a spell animation. The skill only fires when that animation
 * completes, and activeSkill stays set from the cast until then, which is what IsCasting reports.
 * Damage goes to the Boss model. When the hit animation completes it checks for death, which plays
 * the death animation and finally deactivates the GameObject.
 */
using System;
using FS.Controllers;
using FS.Events;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models.BossSkills;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class BossBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Moves needed per cast. Update subtracts it, so surplus moves carry over: with 4, six
        /// counted moves allow one cast and leave 2.
        /// </summary>
        [SerializeField] private int castFrequency = 4;
        /// <summary>
        /// Bounds for the cell count a cast targets. The int overload of Random.Range includes x
        /// and excludes y.
        /// </summary>
        [SerializeField] private Vector2Int cellsToDestroyRange;
        private int movesCount;
        [SerializeField] private float maxHP;
        [SerializeField] private AudioClip spellSound;
        [SerializeField] private AudioClip deathSound;
        [SerializeField] private AudioClip hitSound;
        private Models.Boss boss;
        private UnityAnimationBehaviour animationBehaviour;
        /// <summary>
        /// Kept in a field so OnDestroy hands the same delegate instance to Unsubscribe.
        /// </summary>
        private Action<CellsSwappedEvent> onCellsSwapped;
        private DestroyCells destroyCellsSkill;
        private FreezeCells freezeCellsSkill;
        private BossSkill activeSkill;
        private void Start()
        {
            boss = new Models.Boss(maxHP);
            destroyCellsSkill = new DestroyCells();
            freezeCellsSkill = new FreezeCells();
            
            onCellsSwapped = _ => movesCount++;
            EventManager.Subscribe(onCellsSwapped);
            AnimationBehaviour.AddAnimationCompleteListener("spell", () =>
            {
                // if boss is alive, fire skill
                if (IsAlive && activeSkill != null)
                {
                    activeSkill.Fire();
                }

                // Clearing here ends IsCasting, which lets ShouldCast allow the next cast.
                activeSkill = null;
            });
            AnimationBehaviour.AddAnimationCompleteListener("death",
                () => gameObject.SetActive(false));
            AnimationBehaviour.AddAnimationCompleteListener("hit", () =>
            {
                // Death is checked only once the hit animation completes, so the hit always plays
                // before the death animation.
                if (!IsAlive)
                {
                    AnimationBehaviour.SetAnimation("death");
                    AudioController.Instance.PlayBossAudioClip(deathSound);
                }
            });
            // An even row count puts the boss at y 0 and an odd one at y 0.5.
            var rowCount = MatchGridController.Instance.Grid.CellModelsGrid.Size().Y;
            // make middle of BOSS view panel
            transform.position = new Vector2(0, rowCount % 2 == 0 ? 0: 0.5f);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe(onCellsSwapped);
        }

        public bool ShouldCast()
        {
            return !IsCasting() && (movesCount - castFrequency) >= 0;
        }

        public bool IsCasting()
        {
            return activeSkill != null;
        }

        public void TakeDamage(float amt)
        {
            boss.TakeDamage(amt);
            AnimationBehaviour.SetAnimation("hit");
            AudioController.Instance.PlayBossAudioClip(hitSound);
            EventManager.FireEvent<BossHitEvent>(new BossHitEvent());
        }

        private void Update()
        {
            // No cast starts while any animation plays, the grid is busy or the quests are done,
            // but moves keep counting meanwhile.
            if (AnimationBehaviour.IsPlayingAnimations() ||
                MatchGridController.Instance.IsLevelBusy() ||
                QuestsController.Instance.AreQuestsCompleted()) return;
            if (ShouldCast()) {
                movesCount -= castFrequency;
                CastSpell();
            }
        }
        
        private void CastSpell() {
            // The float draw lies between 0 and 1, so roughly 30% of casts destroy cells and 70%
            // freeze them.
            if (UnityEngine.Random.Range(0f, 1f) > 0.7f) {
                activeSkill = destroyCellsSkill;
            } else {
                activeSkill = freezeCellsSkill;
            }
            var type = QuestsController.Instance.GetTypeToCollect();
            // With no type to collect nothing is cast, and the moves already deducted in Update
            // stay spent.
            if (string.IsNullOrEmpty(type)) {
                activeSkill = null;
                return;
            }
            activeSkill.Cast(type, UnityEngine.Random.Range(cellsToDestroyRange.x, cellsToDestroyRange.y));
            AnimationBehaviour.SetAnimation("spell");
            AudioController.Instance.PlayBossAudioClip(spellSound);
        }

        public UnityAnimationBehaviour AnimationBehaviour
        {
            get
            {
                if (animationBehaviour == null) {
                    animationBehaviour = GetComponent<UnityAnimationBehaviour>();
                }
                return animationBehaviour;
            }
        }

        public bool IsAlive => boss.IsAlive();
    }
}
