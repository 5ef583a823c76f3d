/*
 * Draws one parallax background layer as a screen-sized quad that follows the camera horizontally
 * and scrolls its repeating texture.
 */
using UnityEngine;

public class BG : MonoBehaviour {
    public float offset;
    public float speedRate;
    public int order;

    // Use this for initialization
    void Start () {
        // Screen size in pixels is divided by 100 to get world units, so the quad exactly covers
        // the screen at that scale.
        float w = GameController.SCREEN_WIDTH / 100.0f;
        float h = GameController.SCREEN_HEIGHT / 100.0f;

        Mesh mesh = this.gameObject.transform.GetComponent<MeshFilter>().mesh;
        Vector3[] vers = new Vector3[] {
            new Vector3(-w / 2, -h / 2, 0),
            new Vector3(w / 2, h / 2, 0),
            new Vector3(w / 2, -h / 2, 0),
            new Vector3(-w / 2, h / 2, 0),
        };
        mesh.vertices = vers;

        this.LoadTheme(3);
    }

    public void LoadTheme(int themeID) {
        // The texture name joins theme and layer order, so theme 3 with order 1 gives
        // "bg_3_back_01"; Repeat wrap lets the offset scroll past a single tile.
        this.renderer.material.mainTexture
            = Resources.Load(string.Format("bg_{0}_back_0{1}", themeID, order), typeof(Texture2D)) as Texture;
        this.renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
    }

    // Update is called once per frame
    void LateUpdate () {
        UpdateBG();
    }

    public void UpdateBG() {
        transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y, transform.position.z);
        // The offset is in world units, and multiplying by 100 then dividing by SCREEN_WIDTH makes
        // it a UV fraction: camera x 10, speedRate 0.5 and offset 0 on a 1000-pixel-wide screen
        // shift the texture by half its width.
        float offsetX = Camera.main.transform.position.x * speedRate + offset;
        this.renderer.material.mainTextureOffset = new Vector2((offsetX * 100) / GameController.SCREEN_WIDTH, 0.0f);
    }
}
