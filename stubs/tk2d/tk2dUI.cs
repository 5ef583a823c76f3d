// Stand-in for 2D Toolkit (tk2d) UI: the manager and the button item the host clicks.
using UnityEngine;

public class tk2dUIManager
{
	static tk2dUIManager instance;
	public static tk2dUIManager Instance { get { return instance ?? (instance = new tk2dUIManager()); } }

	public bool UseMultiTouch;
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName;

	// What a tap on the button does: sends its method to its target.
	public void SimulateClick()
	{
		if (sendMessageTarget && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
	}
}
