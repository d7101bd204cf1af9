/*
 * Plays one of its clips through AudioController as sound or music, triggered on enable, on
 * destroy or by calls to PlayAudio, and stops it on disable. Clips are picked in turn or at
 * random. The last pick is kept so StopAudio can stop that same sound.
 */
using System;
using UnityEngine;

namespace TDCore
{
    [AddComponentMenu("TDCore/Audible")]
    public class Audible : MonoBehaviour
    {
        public enum AudioType { Sound, Music }
        public enum PlayEvent { OnEnable, OnDestroy, Manual }

        public AudioClip[] audios;
        public bool random;
        public PlayEvent playEvent;
        public bool loop;
        public AudioType type;
        public bool battleOnly;

        private AudioClip lastAudio;
        private int audioIndex = -1;
        

        private AudioClip PickAudio()
        {
            if (audios == null || audios.Length == 0)
                return null;
            // Sequential picks start from -1, so three clips play in the order 0, 1, 2, 0. The int
            // Random.Range excludes the upper bound.
            audioIndex = random ? UnityEngine.Random.Range(0, audios.Length) : (audioIndex + 1) % audios.Length;
            return lastAudio = audios[audioIndex];
        }

        void Awake()
        {
            // A component with an empty clip list removes itself.
            if (audios.Length <= 0)
                Destroy(this);
        }

        void OnEnable()
        {
            if (playEvent == PlayEvent.OnEnable)
                PlayAudio();
        }

        void OnDisable()
        {
            StopAudio();
        }

        void OnDestroy()
        {
            if (playEvent == PlayEvent.OnDestroy)
            {
                // A clip played while its object is being destroyed is forced to play once instead
                // of looping.
                loop = false;
                PlayAudio();
            }
        }

        public void PlayAudio()
        {
            // battleOnly audio needs a BattleManager that is running.
            if (battleOnly && (BattleManager.Instance == null || !BattleManager.Instance.Running))
                return;
            if (AudioController.Instance == null)
                return;

            if (type == AudioType.Music)
            {
                AudioController.Instance.PlayMusic(PickAudio(), loop);
            }
            else
            {
                AudioController.Instance.PlaySound(PickAudio(), loop);
            }
        }

        public void StopAudio()
        {
            if (AudioController.Instance == null)
                return;

            if (type == AudioType.Music)
            {
                AudioController.Instance.StopMusic();
            }
            else if (lastAudio)
            {
                AudioController.Instance.StopSound(lastAudio);
            }
        }
    }
}
