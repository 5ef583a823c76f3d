/*
 * Runs a breakable box that holds a gem type. When hit, it plays a burst clip, reports its
 * position and gem type to the Map once, and turns itself off when the burst ends. InitWith resets
 * the box for reuse, and Update can break it automatically depending on the hero's skill.
 */
using UnityEngine;

public class GemBox : MonoBehaviour {
   tk2dSpriteAnimator anim;

   int gemID;

   bool isActive = false;
   bool isHit = false;

   void Awake()
   {
      anim = GetComponent<tk2dSpriteAnimator>();
   }

   public void InitWith(float x, float y, int gemID)
   {
      Util.d("GemBox");
      this.gemID = gemID;
      gameObject.transform.position = new Vector3(x,y,0);
      SetActive(true);
      tk2dSpriteAnimationClip clip = anim.GetClipByName("gemboxClip");
      anim.Play(clip);
      anim.AnimationCompleted = null;
      renderer.enabled = true;
      isHit = false;
   }

   public bool IsActive()
   {
      return isActive;
   }

   public void SetActive(bool isActive)
   {
      this.isActive = isActive;
      gameObject.SetActive(isActive);
   }

   /// <summary>
   /// Both guards turn later calls into no-ops, so the Map gets exactly one burst for each
   /// InitWith.
   /// </summary>
   public void Hit()
   {
      if (IsActive() == false)
         return;
      if(isHit == true)
         return;

      tk2dSpriteAnimationClip clip = anim.GetClipByName("gemboxBurstClip");
      anim.Play(clip);
      anim.AnimationCompleted = AnimationCompleted;
      Map.Instance.GemBoxBurst(this.transform.position.x, transform.position.y, gemID);
      isHit = true;
   }

   void AnimationCompleted (tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
   {
      // Removing the handler keeps it from running again on a later clip after the box is reused.
      anim.AnimationCompleted = null;
      SetActive(false);
   }

   void Update()
   {
      if (isActive == false)
         return;


      int skillID = Hero.Instance.GetActiveSkill();
      // The box breaks by itself only while the fly or 3D skill is active, once the hero passes
      // its x position.
      if (skillID == PlayerData.SKILL_FLY || skillID == PlayerData.SKILL_3D)
      {
         if (Hero.Instance.GetX() > transform.position.x)
            Hit();
      }

   }


}
