using UnityEngine;


public class Button : MonoBehaviour {
    /// <summary>
    /// These statics are shared, so every Button draws with the same black 1x1 texture and style.
    /// </summary>
    private static Texture2D _staticRectTexture;
    private static GUIStyle _staticRectStyle;

    private Rect position;

	// Use this for initialization
	void Start () {
        Vector3 pos = Camera.main.WorldToScreenPoint(this.transform.position);
        // GUI y runs from the top, so the screen y is flipped. The 10 by 10 box is placed once and
        // does not follow later movement.
        position = new Rect(pos.x, Screen.height - pos.y, 10f, 10f);
    }
	
	// Update is called once per frame
	void Update () {

    }

    void OnGUI() {
        // we do this because you can't create textures or new GUIStyles in the constructor
        if (_staticRectTexture == null)
            _staticRectTexture = new Texture2D(1, 1);

        if (_staticRectStyle == null)
            _staticRectStyle = new GUIStyle();

        // set the pixel data
        _staticRectTexture.SetPixel(0, 0, Color.black);
        _staticRectTexture.Apply();

        // set the style's background. normal.background is used for standard controls like buttons. 
        // check out the GUIStyleState class for other states a control can be in (hover, mouse down, etc)
        _staticRectStyle.normal.background = _staticRectTexture;

        // draw the rect
        GUI.Box(position, GUIContent.none, _staticRectStyle);
    }
}
