/*
 * Static helpers used across the game. They cover debug logging gated by GameConfig.PRINT_DEBUG,
 * an MD5 hex digest used to check integers kept in PlayerPrefs, a coroutine that shakes an
 * object's position, a reversible character XOR applied to the saved user data, Base64-to-UTF-8
 * decoding, and passing event names to AndroidHub when it exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;


public class Util
{
    public static void d(object msg)
    {
        if(GameConfig.PRINT_DEBUG)
            Debug.Log(msg);
    }
    public static string Md5Sum(string strToEncrypt)
    {

    
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so 10 gives "0a". MD5 yields 16 bytes,
            // or exactly 32 characters, so the final PadLeft changes nothing.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
    public static int GetIntValue(string key, string hashKey, int defaultVal)
    {
        int val = defaultVal;
        int stored = PlayerPrefs.GetInt(key,defaultVal);
        // The stored value is returned only when it is positive and its hash matches the one saved
        // under hashKey; zero, negative or mismatched values give defaultVal.
        if (stored > 0)
        {
            string curHash = GetIntHash(stored);
            string prevHash = PlayerPrefs.GetString(hashKey, string.Empty);
            if (curHash == prevHash)
            {
                val = stored;
            }
            else
            {
                d("distance hash not match");
                stored = defaultVal;
            }
        }
        else
        {
            stored = defaultVal;
        }
        return val;
    }
    public static string GetIntHash(int val)
    {
        // The number is transformed before hashing, so 5 becomes 376, and it is wrapped in fixed
        // text on both sides.
        return Md5Sum("HASH_SALT_PLACEHOLDER" + ((val * 73 + 11)) + "!!");
    }
    
    public static IEnumerator Shake(GameObject obj,float duration, float magnitude,float hDamp=1,float vDamp=1) 
    {
        float elapsed = 0f;
        
        Vector3 originalPos = obj.transform.position ;

        while (elapsed < duration)
        {
            // Each step counts the frame time plus the 0.02 s wait that follows it.
            elapsed += Time.deltaTime + 0.02f;
            float percentComplete = elapsed / duration;
            // The damper stays at 1 for the first three quarters of the duration, then falls
            // linearly to 0; at 87.5% complete it is 0.5.
            float damper = 1f - Mathf.Clamp(4f * percentComplete - 3f, 0f, 1f);

            // apply noise
            float x = UnityEngine.Random.value * 2f - 1f;
            float y = UnityEngine.Random.value * 2f - 1f;
            x *= magnitude * damper * hDamp;
            y *= magnitude * damper * vDamp;
            
            obj.transform.position = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

            yield return new WaitForSeconds(.02f);
        }
        
        // The object goes back to where the shake started, so any other movement of obj during the
        // shake is lost.
        obj.transform.position = originalPos;
    }
    public static string xs(string textToEncrypt)
    {
        
        StringBuilder sb = new StringBuilder(textToEncrypt);
        
        StringBuilder outStr = new StringBuilder(textToEncrypt.Length);
        char c;

        int nKey = 98739; //Encryption Key
        for (int i = 0; i < textToEncrypt.Length; i++)
        {
            c = sb[i];
            // The char cast keeps only the low 16 bits of the XOR. Applying xs twice returns the
            // original text, so the same method both encodes and decodes.
            c = (char)(c ^ nKey);
            outStr.Append(c);
        }
        
        return outStr.ToString();
    }

    public static string dc(string message)
    {
        // Throws FormatException when the message is not valid Base64.
        byte[] bytes = System.Convert.FromBase64String(message);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    public static void LogEvent(string message)
    {
        if (AndroidHub.Instance)
        {
            AndroidHub.Instance.LogEvent(message);
        }
    }
}
