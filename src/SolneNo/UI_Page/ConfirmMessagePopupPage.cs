/*
 * Popup page showing a title and a message. Its write-only properties set the text and activate
 * each Text object, and they silently ignore the value when the field is null. Awake fills any
 * unassigned field by a path lookup under ImageBG, so assignments made earlier are kept.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SolneNo;

namespace SolneNo.UI_Page
{
	public class ConfirmMessagePopupPage : PopupPage {
		public UnityEngine.UI.Text textTitle;
		public UnityEngine.UI.Text textMessage;

		public ConfirmMessagePopupPage () {
		}

		public string title
		{
			set
			{
				if (textTitle != null)
				{
					textTitle.text = value;
					textTitle.gameObject.SetActive(true);
				}
			}
		}

		public string message
		{
			set
			{
				if (textMessage != null)
				{
					textMessage.text = value;
					textMessage.gameObject.SetActive(true);
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			if(textTitle == null) {
				// If the child is missing, Find returns null and the GetComponent call throws.
				textTitle = transform.Find("ImageBG/TextTitle").GetComponent<UnityEngine.UI.Text>();
			}

			if(textMessage == null) {
				textMessage = transform.Find("ImageBG/TextMessage").GetComponent<UnityEngine.UI.Text>();
			}
		}

		protected override void Start()
		{
			base.Start();
		}
	}
}
