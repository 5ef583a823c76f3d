/*
 * Animates one falling dust sprite. InitWith picks a sprite by type, places the object and
 * activates it. Each Update then drops it along a curve measured from its start height, fades its
 * alpha and, for type 1, spins it. When age reaches duration, SetActive(false) hides the object
 * and fires OnInactivated. InitWith relies on the sprite component cached in Awake.
 */
using UnityEngine;

public class Dust : MonoBehaviour
{
    private float velY;
    private float velRot;
    private float velAlpha;
    private float duration;
    private float age;
    private bool isActive;
    /// <summary>
    /// Invoked only when the dust is deactivated with callCB left true, which includes the
    /// automatic end in Update.
    /// </summary>
    public InactiveCB OnInactivated;
    tk2dSprite sprite;
    int index;
    int type;
    float initY;
    static string[] type1Sprites = new string[] { "fx_4_00", "fx_4_01", "fx_4_02"};
    static string[] type2Sprites = new string[] { "fx_0_00", "fx_0_01", "fx_0_02"};
    static string[] otherSprites = new string[] { "fx_6_00", "fx_6_01"};
    static float[] velYs = new float[] { -3, -2.5f, -2};
    static float[] velRots = new float[] { -200, -100, 100, 200 };
    
    private void Awake()
    {
        sprite = gameObject.GetComponent<tk2dSprite>();
        // Random.Range with ints excludes the maximum, so the start angle is a whole number of
        // degrees from 0 to 89.
        gameObject.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 90));
    }

    public void InitWith(int type, float x, float y, float velY , float velRot, float duration)
    {
        this.type = type;
        // Only type 1 gets a spin rate, and Update reads velRot only for type 1.
        if (type == 1)
        {
            this.velRot = velRots[Random.Range(0, velRots.Length)];
        }
        this.duration = duration;
        if (type == 1)
        {
            // The index comes from the integer Random.Range, so it always falls within the chosen
            // array.
            index = Random.Range(0, type1Sprites.Length);
            sprite.SetSprite(type1Sprites[index]);
        }
        else if (type == 2)
        {
            index = Random.Range(0, type2Sprites.Length);
            sprite.SetSprite(type2Sprites[index]);
        }
        else
        {
            index = Random.Range(0, otherSprites.Length);
            sprite.SetSprite(otherSprites[index]);
        }
        // velY is indexed by the sprite index, so the three type 1 and type 2 sprites map onto all
        // of velYs and the two others only reach -3 and -2.5; the stored value is not read by
        // Update.
        this.velY = velYs[index];
        age = 0;
        // Alpha drops by velAlpha per second: with duration 2 it is 0.5, so a fade over the full
        // life goes from 1 to 0.
        velAlpha = 1.0f / duration;
        sprite.color = Color.white;
        gameObject.transform.position = new Vector3(x, y, 0);
        // The fall is measured from initY, so Update needs the y given here.
        initY = y;
        SetActive(true);
    }

    public bool IsActive()
    {
        return isActive;
    }

    public void SetActive(bool isActive, bool callCB = true)
    {
        this.isActive = isActive;
        gameObject.SetActive(isActive);
        // Passing callCB false hides the dust without notifying the owner.
        if (callCB && !isActive && OnInactivated != null)
        {
            OnInactivated();
        }
    }
    
    public void Update()
    {
        if (!isActive)
        {
            return;
        }
        age += Time.deltaTime;
        Vector3 temp = gameObject.transform.position;
        // The drop is 2 times age squared below the start height: 0.5 units after 0.5 s and 2
        // units after 1 s, whatever velY holds.
        gameObject.transform.position = new Vector3(temp.x, initY - 2 * age * age, temp.z);
        if (type == 1)
        {
            gameObject.transform.Rotate(new Vector3(0, 0, velRot * Time.deltaTime));
        }
        if (type == 1)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - velAlpha * Time.deltaTime);
        }
        else if (age >= duration * 0.5f)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - velAlpha * Time.deltaTime);
        }
        if (age >= duration)
        {
            SetActive(false);
        }
    }

    public delegate void InactiveCB();
}
