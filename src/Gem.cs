/*
 * Runs one collectible gem that shows the gem sprite of a player-chosen gem type, can glide toward
 * the hero, and plays a burst effect when hit. InitWith resets every per-use field, so the same
 * instance can be reused after it was turned off. Hit hides the sprite and starts the effect; when
 * the effect ends, AnimationCompleted deactivates the gem, which raises OnInactivated. Update does
 * the follow logic only while the gem is active. Following starts when it is forced or when the
 * hero is at most 2 units behind the gem, and the gem then moves toward a point 0.5 above the
 * hero.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
   public const int GEM_DROP_NONE = 0;
   public const int GEM_DROP_1 = 1;
   public const int GEM_DROP_2 = 2;
   public const int GEM_DROP_INVERVAL = 3;
   public const int GEM_DROP_OUT = 4;
   public const int GEM_DROP_HOLE = 5;
   public const int GEM_DROP_NEXT_HOLE = 6;
   public const int GEM_DROP_RARE = 7;
   public const int GEM_DROP_FULL = 8;

   public const int MAX_GEM_ID = 8;

   public GameObject effectObject;

   private bool isActive;
   tk2dSpriteAnimator anim;
   tk2dSpriteAnimator effectAnim;

   public delegate void InactiveCB();
   public InactiveCB	OnInactivated;

   private int id;
   private bool isFollowGem;
   private bool isFollowing;
   private bool isForceFollowGem;
   private float coff;
   private int gemID;

   private bool isHitable = false;
   private bool isHit = false;

   void Awake()
   {
      anim = GetComponent<tk2dSpriteAnimator>();
      effectAnim = effectObject.GetComponent<tk2dSpriteAnimator>();
   }

   public void InitWith(int playerID, float x, float y)
   {
      id = playerID;
      gameObject.transform.position = new Vector3(x,y,0);
      // The gem type picks the clip by name, so gemID 3 plays "gem3Clip".
      gemID = PlayerManager.Instance.GetGemIdByID(playerID);
      SetActive(true);
      tk2dSpriteAnimationClip clip = anim.GetClipByName(string.Format("gem{0}Clip", gemID));
      anim.Play(clip);
      // Clearing the callback stops a handler left over from an earlier use from firing on this
      // clip.
      anim.AnimationCompleted = null;
      isFollowing = false;
      isFollowGem = false;
      coff = 0;

      effectAnim.gameObject.SetActive(false);
      renderer.enabled = true;

      isHitable = true;
      isHit = false;
   }
   

   public void SetHitable(bool hitable)
   {
      isHitable = hitable;
   }

   public int GetID()
   {
      return id;
   }

   public bool IsActive()
   {
      return isActive;
   }

   /// <summary>
   /// Only deactivation with callCB true raises OnInactivated; activation never does. This lets
   /// ShowEffect reactivate the gem without side effects.
   /// </summary>
   public void SetActive(bool isActive, bool callCB = true)
   {
      this.isActive = isActive;
      gameObject.SetActive(isActive);

      if (callCB && !isActive)
      {
         if (OnInactivated != null)
            OnInactivated();
      }
   }

   public void ShowEffect()
   {
      SetActive(true, false);
      effectAnim.gameObject.SetActive(true);
      effectAnim.Play();
      effectAnim.AnimationCompleted = ShowEffectAnimationCompleted;
   }

   void ShowEffectAnimationCompleted (tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
   {
      effectAnim.gameObject.SetActive(false);
   }

   /// <summary>
   /// Returns true only on the first hit while hitable. The gem stays active until the effect clip
   /// ends.
   /// </summary>
   public bool Hit()
   {
      if (isHit)
         return false;

      if (isHitable)
      {
         renderer.enabled = false;
         effectAnim.gameObject.SetActive(true);
         effectAnim.Play();
         effectAnim.AnimationCompleted = AnimationCompleted;
         isHit = true;
         return true;
      }
      return false;
   }

   void AnimationCompleted (tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
   {
      SetActive(false);
   }


   void UpdateFollowGem()
   {
      if (isFollowGem == false)
         return;
      if (isFollowing)
      {
         // coff grows from 0.1 by frame time and blends the current position toward the target
         // each frame. With coff 0.5, gem x 10 and hero x 4, the new x is 7. After coff passes 1,
         // the gem stops moving.
         coff += Time.deltaTime;
         if (coff <= 1)
         {
            float x = Hero.Instance.transform.position.x * coff + transform.position.x * (1-coff);
            float y = (Hero.Instance.transform.position.y+0.5f) * coff + transform.position.y * (1-coff);
            transform.position = new Vector3(x, y, transform.position.z);
         }
      }
      else if (isForceFollowGem)
      {
         isFollowing = true;
         coff = 0.1f;
      }
      else
      {
         // A positive distance means the gem is ahead of the hero. For example, a gem at 11 and a
         // hero at 9.5 give 1.5, which starts following.
         float distance = transform.position.x - Hero.Instance.transform.position.x;
         if (distance >= 0 && distance <= 2)
         {
            isFollowing = true;
            coff = 0.1f;
         }
      }
   }

   public void SetFollowGem(bool isFollow, bool isForceFollow)
   {
      isFollowGem = isFollow;
      isForceFollowGem = isForceFollow;
   }

   void Update()
   {
      if (isActive == false)
         return;

      UpdateFollowGem();

   }
}
