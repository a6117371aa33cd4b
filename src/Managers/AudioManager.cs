/*
 * Plays one-shot clips while enforcing an optional per-source cooldown. The cooldown is keyed by
 * the AudioSource's name, so sources that share a name also share a cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Managers
{
    public class AudioManager
    {
        private Dictionary<string, float> lastAudioPlayTime = new Dictionary<string, float>();

        public void PlayAudio(AudioSource source, AudioClip clip, float cooldown = 0)
        {
            if (lastAudioPlayTime.ContainsKey(source.name))
            {
                float lastTime = lastAudioPlayTime[source.name];
                // Example with a cooldown of 0.5: a play at 10.0 blocks a call at 10.3 but allows
                // one at 10.6. Blocked calls do not update the time, so the window counts from the
                // last sound that actually played.
                if (Time.timeSinceLevelLoad - lastTime < cooldown)
                {
                    return;
                }
            }
            else
            {
                // The first use of a source always plays, whatever the cooldown.
                lastAudioPlayTime.Add(source.name, Time.timeSinceLevelLoad);
            }
            lastAudioPlayTime[source.name] = Time.timeSinceLevelLoad;
            source.PlayOneShot(clip);
        }
    
        public void Reset()
        {
            // Needed when timeSinceLevelLoad restarts at a new level; otherwise stored times from
            // the old level could block sounds for up to the cooldown.
            lastAudioPlayTime.Clear();
        }
    }
}
