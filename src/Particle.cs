/*
 * Drives a background particle by an integer type. InitWith picks a sprite or clip and random
 * velocities, then activates the particle. Update moves moving particles by velocity times frame
 * time. Once a particle is more than a view width behind the hero, Update jumps it ahead by two to
 * two and a half view widths at its starting height. A few particles therefore keep reappearing
 * ahead of the hero. SetActive toggles the GameObject and fires OnInactivated only when
 * deactivating with callCB.
 */
using UnityEngine;
using System;
public class Particle : MonoBehaviour {
	public int type;
	private tk2dSprite sprite;
	private tk2dSpriteAnimator anim;
	public delegate void InactiveCB();
	public InactiveCB OnInactivated;
	private bool isActive;
	private bool isMoving;
	private float velX;
	private float velY;
	private float updateTime;
	private float initY;
	private static float[] fogVelXs = new float[] {-1f, -0.7f, -0.5f };
	private static float[] skySmokeVelXs = new float[] {-1.5f, -1f, -0.7f };
	/// <summary>
	/// velYs mixes signs, so glow, flare and sky smoke drift slowly up or down. The leaf and snow
	/// speeds are all negative, so those types always fall.
	/// </summary>
	private static float[] velYs = new float[] {-0.2f, -0.1f, 0.1f, 0.2f };
	private static float[] leafVelYs = new float[] {-0.8f, -0.9f};
	private static float[] snowVelYs = new float[] {-1f, -1.1f};
	void Start () {
	}
	public void InitWith(float x, float y, int type)
	{
		this.type = type;
		this.initY = y;
		this.gameObject.transform.position = new Vector3(x, y, -1f);
		this.sprite = this.gameObject.GetComponent<tk2dSprite>();
		this.anim = this.GetComponent<tk2dSpriteAnimator>();
		if(this.anim)
			this.anim.Stop();
		// Types 0 to 6 each set their own look. Any other value keeps the previous sprite,
		// velocities and isMoving.
		if(type==0) {
			this.sprite.SetSprite(string.Format("bg_0_fog_{0}", UnityEngine.Random.Range(0, 3)));
			this.velX = fogVelXs[UnityEngine.Random.Range(0, fogVelXs.Length)];
			this.velY = 0;
			this.isMoving = true;
		} else if(type==1) {
			this.anim.PlayFromFrame("smokeClip", UnityEngine.Random.Range(0, 5));
			this.isMoving = false;
		} else if(type==2) {
			this.anim.PlayFromFrame("leafClip", UnityEngine.Random.Range(0, 5));
			this.velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			this.velY = leafVelYs[UnityEngine.Random.Range(0, leafVelYs.Length)];
			this.isMoving = true;
		} else if(type==3) {
			this.sprite.SetSprite(string.Format("bg_1_glow_0{0}", UnityEngine.Random.Range(0, 2)));
			this.velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			this.velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			this.isMoving = true;
		} else if(type==4) {
			this.sprite.SetSprite(string.Format("bg_3_flare_{0}", UnityEngine.Random.Range(0, 3)));
			this.velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			this.velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			this.isMoving = true;
		} else if(type==5) {
			this.sprite.SetSprite(string.Format("bg_2_skysmoke_{0}", UnityEngine.Random.Range(0, 3)));
			this.velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			this.velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			this.isMoving = true;
		} else if(type==6) {
			this.sprite.SetSprite(string.Format("snow_0{0}", UnityEngine.Random.Range(0, 2)));
			this.velX = 0;
			this.velY = snowVelYs[UnityEngine.Random.Range(0, snowVelYs.Length)];
			this.isMoving = true;
		}
		// callCB is true here, but the callback fires only on deactivation, so nothing is invoked.
		this.SetActive(true, true);
	}
	public void SetActive(bool isActive, bool callCB=true)
	{
		this.isActive = isActive;
		this.gameObject.SetActive(isActive);
		if(callCB) {
			if(!isActive && this.OnInactivated != null)
				this.OnInactivated();
		}
	}
	void Update () {
		if(this.isActive) {
			if(this.transform.position.x < Hero.Instance.GetX() - GameController.VIEW_WIDTH) {
				// With a view width of 10, a particle at hero x minus 11 moves forward 20 to 25
				// units. It returns to initY, so any vertical drift resets on each pass.
				this.transform.position = new Vector3(this.transform.position.x + UnityEngine.Random.Range(GameController.VIEW_WIDTH * 2f, GameController.VIEW_WIDTH * 2.5f), this.initY, this.transform.position.z);
			} else if(this.isMoving) {
				this.transform.position = new Vector3(this.transform.position.x + this.velX * Time.deltaTime, this.transform.position.y + this.velY * Time.deltaTime, this.transform.position.z);
			}
		}
	}
}
