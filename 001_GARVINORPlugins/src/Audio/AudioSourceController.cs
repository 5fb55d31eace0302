/*
 * Sets the pitch of the AudioSource on the same object every frame. The pitch eases toward
 * Time.timeScale clamped to minPitch..maxPitch, or stays at 1, and is then multiplied by a random
 * factor picked each time PlaySFX starts the source. Because Update rewrites the pitch every
 * frame, any pitch set on that source elsewhere is overwritten.
 */
namespace GARVINOR.Plugins.Audio
{
    using UnityEngine;
    using HeavyDutyInspector;

    public class AudioSourceController : MonoBehaviour
    {
        [SerializeField] [HideConditional("followTimeScale", true)] private float minPitch;
        [SerializeField] [HideConditional("followTimeScale", true)] private float timeScaleLerpSpeed = 3;
        [SerializeField] [HideConditional("followTimeScale", true)] private float maxPitch = 1.5f;
        [SerializeField] [HideConditional("randomizePitch", true)] private float pitchMinMultiplier = 0.9f;
        [SerializeField] [HideConditional("randomizePitch", true)] private float pitchMaxMultiplier = 1.1f;
        private AudioSource audioSrc;
        /// <summary>
        /// Random factor from the last PlaySFX call; it is 1 until that call runs and keeps its
        /// value between plays.
        /// </summary>
        private float pitchMultiplier = 1;
        /// <summary>
        /// Smoothed time-scale pitch before the random factor, kept across frames so the lerp has a
        /// starting point.
        /// </summary>
        private float unalteredPitch = 1;
        [SerializeField] private bool followTimeScale = true;
        [SerializeField] private bool randomizePitch = true;

        private void Awake()
        {
            audioSrc = GetComponent<AudioSource>();
        }

        private void PlaySFX()
        {
            if (audioSrc != null && audioSrc.enabled)
            {
                if (randomizePitch)
                {
                    pitchMultiplier = Random.Range(pitchMinMultiplier, pitchMaxMultiplier);
                }
                audioSrc.Play();
            }
        }

        private void Update()
        {
            if (followTimeScale)
            {
                // With timeScale 0.5, minPitch 0 and maxPitch 1.5, the target is 0.5; with
                // timeScale 3 it is capped at 1.5.
                float desiredPitch = Mathf.Clamp(Time.timeScale, minPitch, maxPitch);
                // Unscaled delta time keeps the pitch easing even at timeScale 0. With speed 3 and
                // a 0.02 s frame, it closes 6% of the remaining gap each frame.
                unalteredPitch = Mathf.Lerp(unalteredPitch, desiredPitch, timeScaleLerpSpeed * Time.unscaledDeltaTime);
            }
            else
            {
                unalteredPitch = 1;
            }
            audioSrc.pitch = unalteredPitch;
            if (randomizePitch)
            {
                audioSrc.pitch *= pitchMultiplier;
            }
        }
    }
}
