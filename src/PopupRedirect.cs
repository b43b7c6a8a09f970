/*
 * Popup with title, message and redirect texts; each setter writes its text and shows that object,
 * and does nothing when the Text is not assigned.
 */
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;

public class PopupRedirect : PopupPage
{
	public Text textRedirect;
	public Text textTitle;
	public Text textMessage;

	public string redirectPage = string.Empty;

	public PopupRedirect ()
	{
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

	public string redirectText
	{
		set
		{
			if (textRedirect != null)
			{
				textRedirect.text = value;
				textRedirect.gameObject.SetActive(true);
			}
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		// When not assigned in the Inspector, the title and message texts are found by their child
		// paths under ImageBG; textRedirect has no such lookup.
		if (textTitle == null) {
			textTitle = transform.Find ("ImageBG/TextTitle").GetComponent <Text> ();
		}

		if (textMessage == null) {
			textMessage = transform.Find ("ImageBG/TextMessage").GetComponent <Text> ();
		}
	}

	protected override void Start ()
	{
		base.Start ();
	}
}
