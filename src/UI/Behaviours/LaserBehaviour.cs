using FS.Controllers;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class LaserBehaviour : MonoBehaviour
    {
        [SerializeField]
        private int damage = 1;

        [SerializeField]
        private AudioClip laserHitSound;

        private int hitCount;

        private BossBehaviour boss;

        private UnityAnimationBehaviour animationBehaviour;
        
        private UnityAnimationBehaviour AnimationBehaviour
        {
            get
            {
                if (animationBehaviour == null)
                {
                    animationBehaviour = GetComponent<UnityAnimationBehaviour>();
                }

                return animationBehaviour;
            }
        }

        /// <summary>
        /// Busy while queued hits remain; the boss takes no damage until HitBoss is called.
        /// </summary>
        public bool IsBusy
        {
            get { return hitCount > 0; }
        }

        /// <summary>
        /// Each call queues one more hit against the given boss; a later call replaces the boss for
        /// every hit still queued.
        /// </summary>
        public void Hit(BossBehaviour boss)
        {
            this.boss = boss;
            hitCount++;
        }

        private void Update()
        {
            // Hits wait while the boss is casting, then play one per frame, each with its sound
            // and the "hit" animation.
            if (hitCount > 0 && !boss.IsCasting())
            {
                AbstractController<AudioController>.Instance.PlayBossAudioClip(laserHitSound);
                AnimationBehaviour.SetAnimation("hit");
                hitCount--;
                // With the battery saver the clip, and so its HitBoss event, is skipped.
                if (!AnimationBehaviour.ShouldPlayAnimations)
                {
                    HitBoss();
                }
            }
        }

        /// <summary>
        /// Called by the "hit" clip's event, or by Update when the battery saver skips the clip;
        /// boss must be set by a Hit first.
        /// </summary>
        public void HitBoss()
        {
            boss.TakeDamage(damage);
        }
    }
}
