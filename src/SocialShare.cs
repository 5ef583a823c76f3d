/*
 * Drives the panel shown after a run. Show fills in the run distance, the localized menu button
 * sprite and a scaled preview of GameController's screenshot. The Facebook and Twitter handlers
 * post that screenshot with a distance message, and the resume handler hides the panel and returns
 * to the result screen. Awake stores the component in the static Instance, so callers reach the
 * panel that awoke last.
 */
using UnityEngine;

public class SocialShare : MonoBehaviour {

    public GameObject distanceObj;
    public GameObject shotSpriteRenderer;
    public GameObject menuButtonObject;
    
    private Sprite shotSprite;

    public static SocialShare Instance;

    void Awake()
    {
        Instance = this;
        Util.d("SocialShare awake");
    }

    // Use this for initialization
    void Start () {
	}

    // Update is called once per frame
    void Update()
    {
    }

    public void Show()
    {
        // Show Panel

        gameObject.SetActive(true);

        tk2dTextMesh mesh = distanceObj.GetComponent<tk2dTextMesh>();

        // The integer distance gets an "m" suffix, so 120 is shown as "120m".
        mesh.text = string.Format("{0}m", GameController.Instance.GetDistance());

        menuButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_menu"));

        if (GameController.Instance.screenShot != null)
        {
            SpriteRenderer renderer = shotSpriteRenderer.GetComponent<SpriteRenderer>();
            // Apply uploads any pending pixel changes, so the sprite built below shows the current
            // screenshot contents.
            GameController.Instance.screenShot.Apply();
            // The sprite covers the whole screenshot with a centred pivot. A new sprite is made on
            // every Show call, and the last one is destroyed.
            if (shotSprite != null)
                Destroy(shotSprite);
            shotSprite = Sprite.Create(GameController.Instance.screenShot,
                new Rect(0, 0, GameController.Instance.screenShot.width, GameController.Instance.screenShot.height),
                new Vector2(0.5f, 0.5f));
            renderer.sprite = shotSprite;
            // The scale is 324 divided by the texture width, so the preview keeps the same width
            // for any screenshot size; a 648-pixel-wide shot gives 0.5.
            float w = 324f / GameController.Instance.screenShot.width;
            renderer.transform.localScale = new Vector3(w, w, 1);
        }
    }
    public void OnFBClick()
    {
        // With no screenshot nothing is posted or logged; the Twitter handler follows the same
        // rule.
        if (GameController.Instance.screenShot != null)
        {
            string other_text = "Crevice Hero run {0}m! http://game.example/crevice #crevicehero";

            string message = string.Format(other_text, GameController.Instance.GetDistance());

            SPShareUtility.FacebookShare(message, GameController.Instance.screenShot);

            Util.LogEvent("share_fb");
            
            Util.d("FacebookShare");
        }
    }
    public void OnTwitterClick()
    {
        if (GameController.Instance.screenShot != null)
        {
            string other_text = "Crevice Hero run {0}m! http://game.example/crevice #crevicehero";

            string message = string.Format(other_text, GameController.Instance.GetDistance());
            SPShareUtility.TwitterShare(message, GameController.Instance.screenShot);

            Util.LogEvent("share_twitter");

            Util.d("TwitterShare");
        }
    }
    public void OnResumeClick()
    {
        // The fade's completion callback is empty, so hiding the panel and showing the result do
        // not wait for the fade.
        Map.Instance.Fade(false, delegate() {
        });
        gameObject.SetActive(false);

        GameController.Instance.ShowResult(true);
    }
}
