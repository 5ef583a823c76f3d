/*
 * Moves a pooled bird that either flies at once or sits until the camera comes near it. Once
 * flying, it heads left at a random speed with a vertical drift that changes every one to three
 * seconds. When it passes half a screen left of the camera, it deactivates itself and fires
 * OnInactivated so its owner can reuse or release it.
 */
using UnityEngine;

public class Bird : MonoBehaviour {

    public delegate void InactiveCB();
    private tk2dSpriteAnimator anim;

    public Bird.InactiveCB OnInactivated;
    private bool isActive = false;
    /// <summary>
    /// Vertical speed choices; Random.Range with integer bounds excludes the upper bound, so each
    /// of the five entries can be picked.
    /// </summary>
    private static float[] velYs = new float[] { -0.2f, -0.1f, 0.2f, 0.3f, 0.5f };
    private float velX = 0;
    private float velY = 0;
    private float updateTime = 0;
    private bool isFlying = false;

    public void InitWith(float x, float y, bool isFlying) {
        this.isFlying = isFlying;
        gameObject.transform.position = new Vector3(x, y, -1);
        anim = gameObject.GetComponent<tk2dSpriteAnimator>();
        if (isFlying) {
            anim.Play("moveClip");
            this.UpdateDirection();
        } else {
            anim.Play("stopClip");
        }
        this.SetActive(true, true);
    }

    private void UpdateDirection() {
        // A negative X speed between 3 and 6 units per second always carries the bird leftward.
        velX = Random.Range(-6f, -3f);
        velY = velYs[Random.Range(0, velYs.Length)];
        updateTime = Random.Range(1f, 3f);
    }

    public bool IsActive() {
        return this.isActive;
    }

    // Update is called once per frame
    void Update() {
        if (this.isActive) {
            if (isFlying) {
                this.transform.position = new Vector3(
                    this.transform.position.x + velX * Time.deltaTime,
                    this.transform.position.y + velY * Time.deltaTime,
                    this.transform.position.z);
                if (this.IsOut()) {
                    this.SetActive(false);
                } else {
                    updateTime -= Time.deltaTime;
                    if (updateTime < 0) {
                        this.UpdateDirection();
                    }
                }
            }
            else if (this.transform.position.x
                 < (Camera.main.transform.position.x + GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE / 4.0f)) {
                anim.Play("moveClip");
                this.UpdateDirection();
                isFlying = true;
            }
        }
	}

    /// <summary>
    /// Half the screen width in world units left of the camera centre is the left screen edge, so
    /// the bird counts as out once its position passes it.
    /// </summary>
    private bool IsOut() {
        if (this.transform.position.x
            < (Camera.main.transform.position.x - GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE / 2.0f)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The callback fires only on deactivation with callCB true, so InitWith activating the bird
    /// never triggers it.
    /// </summary>
    public void SetActive(bool isActive, bool callCB = true) {
        this.isActive = isActive;
        this.gameObject.SetActive(isActive);
        if (callCB && !isActive && OnInactivated != null) {
            OnInactivated();
        }
    }
}
