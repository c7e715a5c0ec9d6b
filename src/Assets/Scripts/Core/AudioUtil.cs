/*
 * Plays a one-shot clip at a random pitch between min and max, and does nothing when the source or
 * clip is null.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public static class AudioUtil
    {
        public static void RandomizeClipPitchAndPlay(AudioSource source, AudioClip clip, float min, float max)
        {

            if (source == null || clip == null) return;

                float randomPitch = Random.Range(min, max);
            source.pitch = randomPitch;

            source.PlayOneShot(clip);
        }
    }
}
