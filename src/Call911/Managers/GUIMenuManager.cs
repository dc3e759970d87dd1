using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.General;
using LocalizationEditor;

namespace Call911.Managers
{
    /// <summary>
    /// The menu's windows, each in a landscape and a portrait form, the free game's city list and
    /// the support mail.
    /// </summary>
    public class GUIMenuManager : Singleton<GUIMenuManager>
    {
        public GameObject careerWindow;
        public GameObject careerWindowMobile;
        public CityWindow cityWindow;
        public CityWindow cityWindowMobile;
        public GameObject freeGameWindow;
        public GameObject freeGameMobileWindow;
        public GameObject extensionsWindow;
        public VersionDisplay versionDisplay;
        public Transform citiesList;
        public string supportEmail;

        /// <summary>
        /// The log tail that the support mail carries, kept from the first use of the menu on.
        /// </summary>
        static readonly LoggerNotifications logger = new LoggerNotifications();

        static GUIMenuManager()
        {
            Application.logMessageReceived += (condition, stackTrace, type) => logger.AddLog(type.ToString(), condition, stackTrace);
        }

        /// <summary>
        /// Opens a closed window and closes an open one.
        /// </summary>
        public void changeStateWindow(GameObject window)
        {
            window.SetActive(!window.activeSelf);
        }

        public void showExtensionsWindow()
        {
            extensionsWindow.SetActive(true);
        }

        /// <summary>
        /// Kept for the map's object scale, ScaleHelper.scaleValue.
        /// </summary>
        public void setScaleMode(ScaleHelper.SCALE scaleMode)
        {
            PlayerPrefs.SetInt("scaleMode", (int)scaleMode);
        }

        /// <summary>
        /// One button per map in persistent data; a click plays that city.
        /// </summary>
        public void GetCities()
        {
            foreach (string map in Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Maps"), "*.xml"))
            {
                string cityId = Path.GetFileNameWithoutExtension(map);
                GameObject city = PrefabsDatabase.instance.Spawn("CityPrefab");
                city.GetComponentInChildren<Text>().text = cityId;
                city.GetComponent<Button>().onClick.AddListener(() => playCity(cityId));
                city.transform.SetParent(citiesList, false);
            }
        }

        public void playCity(string cityId)
        {
            Preferences.cityID = cityId;
            PlayerPrefs.SetString("cityID", cityId);
            StartCoroutine(TipManager.instance.levelLoadCoroutine());
        }

        public void sendSupportMail()
        {
            SendMail.EmailUs(LEManager.Get("popup.message.support_mail"), supportEmail, LEManager.Get("mail.support.topic"), MailTemplates.errorLogMessage(logger.GetLastLogs()));
        }
    }
}
