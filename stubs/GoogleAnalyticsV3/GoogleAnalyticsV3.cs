// Stand-in for Google Analytics (GoogleAnalyticsV3): only the type the game's field names.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
}
