/*
 * Swaps a button between an advertisement prompt and a two-reward display. Show puts up the ads
 * sprite and hides both gem animations and counts. OnAdsEnd does the reverse and fills each reward
 * slot from PlayerManager data. Each reward's gem clip and count then pop from normal size to
 * double size with DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class AdsButton : MonoBehaviour {

    public GameObject adsSprite;
    public tk2dTextMesh countText1;
    public tk2dSpriteAnimator gemAnim1;
    public tk2dTextMesh countText2;
    public tk2dSpriteAnimator gemAnim2;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// id1 and id2 are player IDs looked up through PlayerManager only for their gemId, so a gemId
    /// of 3 plays the clip "gem3Clip"; count1 and count2 are shown only as text.
    /// </summary>
    public void OnAdsEnd(int id1, int count1, int id2, int count2) {
        this.adsSprite.SetActive(false);
        gemAnim1.gameObject.SetActive(true);
        gemAnim2.gameObject.SetActive(true);
        countText1.gameObject.SetActive(true);
        countText2.gameObject.SetActive(true);

        PlayerData data = PlayerManager.Instance.GetDataByID(id1);
        gemAnim1.Play(string.Format("gem{0}Clip", data.gemId));
        // Scale is reset to 1 before each 0.5 second tween, so repeated calls always grow from the
        // same size instead of from the previous end size.
        gemAnim1.transform.localScale = new Vector3(1f, 1f, 1f);
        gemAnim1.transform.DOScale(new Vector3(2, 2, 1.0f), 0.5f);
        countText1.text = count1.ToString();
        countText1.transform.localScale = new Vector3(1f, 1f, 1f);
        countText1.transform.DOScale(new Vector3(2, 2, 1.0f), 0.5f);

        data = PlayerManager.Instance.GetDataByID(id2);
        gemAnim2.Play(string.Format("gem{0}Clip", data.gemId));
        gemAnim2.transform.localScale = new Vector3(1f, 1f, 1f);
        gemAnim2.transform.DOScale(new Vector3(2, 2, 1.0f), 0.5f);
        countText2.text = count2.ToString();
        countText2.transform.localScale = new Vector3(1f, 1f, 1f);
        countText2.transform.DOScale(new Vector3(2, 2, 1.0f), 0.5f);
    }

    public void Show() {
        this.adsSprite.SetActive(true);
        gemAnim1.gameObject.SetActive(false);
        gemAnim2.gameObject.SetActive(false);
        countText1.gameObject.SetActive(false);
        countText2.gameObject.SetActive(false);
    }
}
