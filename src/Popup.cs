/*
 * Shows a yes/no dialog: ShowPopup localises the button sprites and the message, stores the two
 * callbacks and activates the object, while ClosePopup hides it again, and isOpen tracks the
 * visible state for IsOpen.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

	public GameObject	yesObject;
	public GameObject	noObject;
	public tk2dTextMesh	messageTextObject;
	
	public delegate void OnYesClick();
	public delegate void OnNoClick();
	
	public OnYesClick	onYesClick;
	public OnNoClick	onNoClick;
	
	private tk2dTextMesh	messageText;
	
	private	bool	isOpen = false;
	
	void Start () {
	}
	
	public bool IsOpen() {
		return isOpen;
	}
	
	public void ShowPopup(string messageID, OnYesClick cYes, OnNoClick cNo) {
		
		yesObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_yes"));
		noObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_no"));
		
		onYesClick = cYes;
		onNoClick = cNo;
		
		this.gameObject.SetActive(true);
		
		if (messageText == null) {
			messageText = messageTextObject.GetComponent<tk2dTextMesh>();
		}
		
		messageText.text = Lang.Instance.Get(messageID);
		
		isOpen = true;
	}
	
	public void ClosePopup() {
		this.gameObject.SetActive(false);
		isOpen = false;
		return;
	}
	
	private void YesClicked() {
		onYesClick();
		return;
	}
	
	public void NoClicked() {
		// With no no-callback the No button just closes the popup; when one is set, closing is
		// left to that callback.
		if (onNoClick == null) {
			ClosePopup();
		} else {
			onNoClick();
		}
		
		return;
	}
}
