/*
 * Shows a single text message at a given local position, then fades it out after a delay. The
 * static entry point works through the instance stored in ME during Awake, so it can only run
 * after that instance has woken. A new message stops any running fade and starts the timer again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupMsgManager : MonoBehaviour {
	public static PopupMsgManager ME;
	public GameObject msgText;

	private int nPosX = 0;
	private int nPosY = 0;
	private float nTime = 1.0f;

	void Awake () {
		//初期化
		ME = this;
	}

	public static void OnShowPopupWindow(string msgText, float time = 1.0f, int  posX = 0, int posY = 0) {
		ME.nTime = time;
		ME.nPosX = posX;
		ME.nPosY = posY;
		ME.OnInitWindow (msgText);
	}

	private void OnInitWindow (String str) {
		msgText.GetComponent<UILabel> ().text = str;
		transform.GetComponent<UIPanel> ().alpha = 1.0f;
		StopAllCoroutines ();
		StartCoroutine (OnHidePopupWindow ());
		gameObject.transform.localPosition = new Vector3 (nPosX, nPosY, 0);
	}

	IEnumerator OnHidePopupWindow (){ 
		yield return new WaitForSeconds (nTime);
		// Alpha drops by 0.05 every 0.05 seconds, which is about 20 steps or one second from fully
		// visible. The final assignment afterwards clamps any small negative value back to zero.
		while (transform.GetComponent<UIPanel> ().alpha > 0.0f) {
			transform.GetComponent<UIPanel> ().alpha -= 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		transform.GetComponent<UIPanel> ().alpha = 0.0f;
	}

}
