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
    /// The player's input on the city map: a tap or a click at the map point under the mouse is
    /// an order for the selected unit, or places the reinforcement called. Only the first of
    /// clicks in a row orders, so a double click on a building is left to the building.
    /// </summary>
    public class CityImput : MonoBehaviour
    {
        /// <summary>
        /// Clicks in a row on the map, each within half a second of the one before; the first
        /// places a reinforcement.
        /// </summary>
        public static int rightClickNum;

        private float previousClickTime = -1f;

        void Update()
        {
            if ((Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                rightClickNum = previousClickTime >= 0f && Time.time - previousClickTime < 0.5f ? rightClickNum + 1 : 1;
                previousClickTime = Time.time;
                if (rightClickNum == 1)
                {
                    GameManager.instance.mapPointSelected(Input.mousePosition);
                }
            }
        }
    }
}
