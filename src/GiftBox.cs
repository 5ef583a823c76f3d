/*
 * Runs a gift box display. Show closes it, leaving only the gift sprite visible. OnClick opens it:
 * it plays a flash effect that hides itself when done, and shows the player's gem clip and the
 * count. Both grow from scale 1 to 2 over half a second through DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class GiftBox : MonoBehaviour {

   public GameObject giftSprite;
   public tk2dTextMesh countText;
   public tk2dSpriteAnimator gemAnim;
   public tk2dSpriteAnimator fxAnim;
   // Use this for initialization
   void Start () {
   
   }
   
   // Update is called once per frame
   void Update () {
   
   }

   public void OnClick(int id, int count)
   {
      giftSprite.SetActive(false);
      fxAnim.gameObject.SetActive(true);
      gemAnim.gameObject.SetActive(true);
      countText.gameObject.SetActive(true);

      fxAnim.AnimationCompleted = delegate {
         fxAnim.gameObject.SetActive(false);
   };
      fxAnim.Play();

      PlayerData data = PlayerManager.Instance.GetDataByID(id);
      gemAnim.Play(string.Format("gem{0}Clip", data.gemId));
      // Resetting the scale before each tween makes every opening grow from 1 again, even if an
      // earlier tween left it at 2.
      gemAnim.transform.localScale = new Vector3(1,1,1);
      gemAnim.transform.DOScale(new Vector3(2,2,1), 0.5f);
      countText.text = count.ToString();

      countText.transform.localScale = new Vector3(1,1,1);
      countText.transform.DOScale(new Vector3(2,2,1), 0.5f);

   }

   public void Show()
   {
      giftSprite.SetActive(true);
      fxAnim.gameObject.SetActive(false);
      gemAnim.gameObject.SetActive(false);
      countText.gameObject.SetActive(false);
   }
}
