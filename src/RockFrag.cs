/*
 * Plays a one-shot fragment animation at a given position and deactivates itself when the clip
 * completes, calling OnInactivated so the owner can react; SetActive(false, false) hides it
 * without that callback.
 */
using UnityEngine;

public class RockFrag : MonoBehaviour {
	
	public		InactiveCB	OnInactivated;
	public delegate void		InactiveCB();
	
	private tk2dSpriteAnimator anim;
	private bool isActive;

	void Awake() {
		anim = gameObject.GetComponent<tk2dSpriteAnimator>();
	}

	// Use this for initialization
	void Start () {
	}
	
	public void InitWith(float x, float y) {
		gameObject.transform.position = new Vector3(x, y, -1f);
		
		isActive = true;
		
		gameObject.SetActive(true);
		
		anim.Play();
		// The completion handler is assigned on every start, replacing any earlier one.
		anim.AnimationCompleted = AnimationCompleted;
	}
	
	public bool IsActive() {
		return isActive;
	}
	
	public void SetActive(bool isActive, bool callCB = true) {
		this.isActive = isActive;
		gameObject.SetActive(isActive);
		
		if (isActive) {
			anim.Play();
			anim.AnimationCompleted = AnimationCompleted;
		} else {
            if (callCB && OnInactivated != null) {
				OnInactivated();
			}
		}
	}
	
	void AnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c) {
		SetActive( false );
	}
}
