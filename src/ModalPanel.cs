using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Dialog of the game scene. MessageBox shows the panel with a title, a message, the icon when
/// asked for, and the buttons that the message type names; each of them runs its action and
/// closes the panel.
/// </summary>
public class ModalPanel : MonoBehaviour
{
	public GameObject modalPanelObject;
	public Text title;
	public Text message;
	public Image iconImage;
	public Button yesButton;
	public Button noButton;
	public Button cancelButton;
	public Button okButton;

	public static ModalPanel Instance()
	{
		return FindObjectOfType<ModalPanel>();
	}

	public void MessageBox(Sprite icon, string title, string message, UnityAction yesEvent, UnityAction noEvent, UnityAction cancelEvent, UnityAction okEvent, bool iconActive, string messageType)
	{
		modalPanelObject.SetActive(true);
		this.title.text = title;
		this.message.text = message;
		iconImage.sprite = icon;
		iconImage.gameObject.SetActive(iconActive);
		// The type lists the buttons by name, so "YesNo" shows Yes and No.
		SetButton(yesButton, yesEvent, messageType.Contains("Yes"));
		SetButton(noButton, noEvent, messageType.Contains("No"));
		SetButton(cancelButton, cancelEvent, messageType.Contains("Cancel"));
		SetButton(okButton, okEvent, messageType.Contains("Ok"));
	}

	private void SetButton(Button button, UnityAction action, bool shown)
	{
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(ClosePanel);
		if (action != null)
		{
			button.onClick.AddListener(action);
		}
		button.gameObject.SetActive(shown);
	}

	private void ClosePanel()
	{
		modalPanelObject.SetActive(false);
	}
}
