/*
 * Plays a music clip loaded from Resources through one shared AudioSource, looping by default, and
 * stops it again; scenario events reach it through the singleton instance.
 */
using UnityEngine;
using Call911.General;

namespace Assets.Scripts.GameLogic
{
    public class ScenarioEventBehaviour : Singleton<ScenarioEventBehaviour>
    {

        public AudioSource audioSource;

        public void playBackgroundMusic(string musicPath, bool inLoop = true)
        {
            this.audioSource.clip = Resources.Load<AudioClip>(musicPath);
            this.audioSource.loop = inLoop;
            this.audioSource.Play();
        }

        public void resetMusic()
        {
            this.audioSource.Stop();
            // Clearing loop keeps the stopped clip from repeating if Play is called on it later.
            this.audioSource.loop = false;
        }
    }
}
