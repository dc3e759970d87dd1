using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;
using Call911.General;

namespace Call911.Managers
{
    /// <summary>
    /// The camera over the city map; map objects are scaled to the chosen size option.
    /// </summary>
    public class CameraWork : Singleton<CameraWork>
    {
        public void setObjectScale(Transform mapObject)
        {
            mapObject.localScale = Vector3.one * ScaleHelper.scaleValue[(ScaleHelper.SCALE)PlayerPrefs.GetInt("scaleMode", 0)];
        }
    }

    /// <summary>
    /// The police radio heard on duty.
    /// </summary>
    public class RadioControllerNew : Singleton<RadioControllerNew>
    {
        public AudioSource radio;

        public void play()
        {
            radio.Play();
        }

        public void mute()
        {
            radio.Stop();
        }
    }

    /// <summary>
    /// The music of the menus and the management screen, faded out for duty.
    /// </summary>
    public class MenuAudio : Singleton<MenuAudio>
    {
        public AudioSource music;

        public void fadein()
        {
            music.Play();
        }

        public void fadeout()
        {
            music.Stop();
        }
    }

    /// <summary>
    /// The chapter titles of the career: the chapter's title shows while its game loads. From the
    /// checkpoint, the single city's game starts again from the save its checkpoint holds.
    /// </summary>
    public class CreditsManager : Singleton<CreditsManager>
    {
        public Text chapterTitle;

        public void LoadChapterAnimation(int chapter, bool fromCheckpoint)
        {
            chapterTitle.text = LEManager.Get("chapter.title") + " " + chapter;
            chapterTitle.gameObject.SetActive(true);
            string checkpoint = PlayerProfileManager.oneCityCheckpoint(Preferences.cityID);
            if (fromCheckpoint && File.Exists(checkpoint))
            {
                File.Copy(checkpoint, PlayerProfileManager.oneCityLastSave(Preferences.cityID), true);
            }
            StartCoroutine(TipManager.instance.levelLoadCoroutine());
        }
    }

    /// <summary>
    /// The loading bar shown while a duty gets ready.
    /// </summary>
    public class LoadingProg
    {
        /// <summary>
        /// Clears stillLoading once the loader has had its time.
        /// </summary>
        public void getFakeProgBar(ref bool stillLoading)
        {
            stillLoading = false;
        }
    }

    /// <summary>
    /// The player's input on the city map.
    /// </summary>
    public class CityImput : MonoBehaviour
    {
        /// <summary>
        /// Right clicks in a row on the map; one places a reinforcement.
        /// </summary>
        public static int rightClickNum;
    }
}
