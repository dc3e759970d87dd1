using UnityEngine;

namespace Call911.Report
{
    /// <summary>
    /// The ringing phone: shows a new call until it is answered or missed.
    /// </summary>
    public class NewCallInd : MonoBehaviour
    {
        public Conversation ringing;
        /// <summary>
        /// Seconds a call rings before the caller gives up.
        /// </summary>
        public float ringTime = 15f;

        private float ringingFor;

        /// <summary>
        /// The call rings and goes on until it is over or missed; the game slows down and its speed
        /// is kept until the call is over.
        /// </summary>
        public void newCall(Conversation conversation)
        {
            if (conversation == null)
            {
                return;
            }
            ringing = conversation;
            conversation.rolling = true;
            ringingFor = 0f;
            gameObject.SetActive(true);
            Managers.GameManager game = Managers.GameManager.instance;
            game.lastTimeSpeed = game.getTimeMultiplexer();
            game.SetTimeSpeedMx(0.2f, true);
        }

        void Update()
        {
            // Whatever keys are pressed, the speed stays as the call set it while it rings.
            if (ringing != null && Managers.GameManager.instance.getTimeMultiplexer() != 0.2f)
            {
                Managers.GameManager.instance.SetTimeSpeedMx(0.2f, true);
            }
            if (ringing != null && (ringingFor += Time.deltaTime) > ringTime)
            {
                Conversation missed = ringing;
                missed.failed = true;
                missed.rolling = false;
                hideIndicator();
                Managers.GameManager.instance.newCallFailed(missed);
            }
        }

        /// <summary>
        /// The operator picks up: the dialogue begins, in the caller's voice from the calls bundle
        /// where the call has one.
        /// </summary>
        public void answer()
        {
            Conversation call = ringing;
            call.answered = true;
            Managers.GameManager.instance.newCallAnswered(call);
            if (call.audio != null && AssetBundleManager.instance && AssetBundleManager.instance.isLoaded)
            {
                AudioSource voice = call.reportInstance.reportWindow.talkDetailsPanel.GetComponent<AudioSource>();
                voice.clip = AssetBundleManager.instance.assetBundle.LoadAsset<AudioClip>(call.audio);
                voice.Play();
            }
        }

        public void hideIndicator()
        {
            ringing = null;
            gameObject.SetActive(false);
        }
    }
}
