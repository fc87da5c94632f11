/*
 * Drives one shared message window. OnShowWindow stores a callback ID and a handler in the ME
 * instance, sets the text, and shows only the button group for the given type. A button click
 * plays the button sound, hides the window and passes the stored ID and the button index to the
 * handler. Because the state lives on ME, a second call before a click replaces the first caller's
 * handler.
 */
using UnityEngine;

public interface MessageControlEvent
{
	void OnClick_MessageControl(int callbackID, int btnIndex);
}

public enum MESSAGE_TYPE
{
	MSG_TYPE_OK,	// 0: OK
	MSG_TYPE_MRC,	// 0: start screen, 1: restart, 2: go on
}

public class MessageControl : MonoBehaviour {
	public static MessageControl ME;
	public GameObject msgWindow;
	public GameObject msgText;
	public GameObject[] typeButtons;	// one button group for each MESSAGE_TYPE

	private int nCallbackID = 0;
	private MessageControlEvent handler = null;

	void Awake () {
		ME = this;
	}

	public static void OnShowWindow(string msg, MESSAGE_TYPE type, int callbackID, MessageControlEvent handler) {
		ME.nCallbackID = callbackID;
		ME.handler = handler;
		ME.msgText.GetComponent<UILabel> ().text = msg;
		for (int i = 0; i < ME.typeButtons.Length; i++) {
			ME.typeButtons [i].SetActive (i == (int)type);
		}
		ME.msgWindow.SetActive (true);
	}

	public void onClickButton (int btnIndex) {
		SoundManager.ME.SND_PlayBtn ();
		msgWindow.SetActive (false);
		// With a null handler, the click only closes the window.
		if (handler != null) {
			handler.OnClick_MessageControl (nCallbackID, btnIndex);
		}
	}

}
