using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.GameLogic;

namespace Call911.Report
{
    /// <summary>
    /// A report's window: the call's dialogue, then what happens on site.
    /// </summary>
    public class ReportWindow : MonoBehaviour
    {
        public ReportInstance report;
        public TalkDetailsPanel talkDetailsPanel;
        public OnSiteDetailsPanel onSiteDetailsPanel;

        /// <summary>
        /// Shows what happens on site in place of the call.
        /// </summary>
        public void showReportDetailsPanel()
        {
            talkDetailsPanel.gameObject.SetActive(false);
            onSiteDetailsPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The dialogue of a call and the answers the operator can give.
    /// </summary>
    public class TalkDetailsPanel : MonoBehaviour
    {
        public Text callerText;
        public Button[] answerButtons;
        public Button closeButton;

        private Conversation call
        {
            get { return GetComponentInParent<ReportWindow>().report.conversation; }
        }

        void Start()
        {
            foreach (Button answer in answerButtons)
            {
                answer.onClick.AddListener(() => call.answer());
            }
            closeButton.onClick.AddListener(Managers.GameManager.instance.hideDisplayed);
        }

        void Update()
        {
            checkCloseButtons();
        }

        /// <summary>
        /// Draws the operator back to the call that is still going on.
        /// </summary>
        public void remind()
        {
            GetComponent<Animator>().Play("Remind");
        }

        /// <summary>
        /// Shows what the caller says and the answers to it while the call goes on, and the close
        /// button once it is over.
        /// </summary>
        public void checkCloseButtons()
        {
            ConversationNode now = call == null ? null : call.current;
            string[] answers = now == null ? new string[0] : now.getAnswers();
            callerText.text = now == null ? string.Empty : now.caller;
            for (int i = 0; i < answerButtons.Length; i++)
            {
                answerButtons[i].gameObject.SetActive(i < answers.Length);
                answerButtons[i].GetComponentInChildren<Text>(true).text = i < answers.Length ? answers[i] : string.Empty;
            }
            closeButton.gameObject.SetActive(call == null || !call.rolling);
        }
    }

    /// <summary>
    /// The report's elements on site and the team members working on them: an icon for each, a
    /// member's with the member's text and the icon of what the member fights or works on.
    /// </summary>
    public class OnSiteDetailsPanel : MonoBehaviour
    {
        void Update()
        {
            EventScene scene = GetComponentInParent<ReportWindow>().report.eventScene;
            List<TeamMember> members = scene.getSquads().SelectMany(squad => squad.members).ToList();
            List<OnSiteElementUI> shown = scene.elements.Values.Select(element => element.iconObject = icon(element.iconObject, element.getName())).ToList();
            shown.AddRange(members.Select(member => member.fighter.fightIcon = icon(member.fighter.fightIcon, member.getText())));
            foreach (TeamMember member in members)
            {
                member.fighter.fightIcon.target = member.getFightingElem() ?? member.getRelatedElem();
            }
            foreach (OnSiteElementUI old in GetComponentsInChildren<OnSiteElementUI>(true).Except(shown))
            {
                Destroy(old.gameObject);
            }
        }

        /// <summary>
        /// The icon in this panel, made when there is none yet, showing the text.
        /// </summary>
        private OnSiteElementUI icon(OnSiteElementUI icon, string text)
        {
            if (!icon || icon.transform.parent != transform)
            {
                icon = PrefabsDatabase.instance.Spawn("OnSiteElement").GetComponent<OnSiteElementUI>();
                icon.transform.SetParent(transform, false);
            }
            icon.text.text = text;
            return icon;
        }
    }
}
