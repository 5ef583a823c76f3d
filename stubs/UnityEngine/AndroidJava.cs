// Stand-in for Unity's UnityEngine: AndroidJavaClass/AndroidJavaObject as the game's Android activity (billing answers through AndroidHub, Flurry calls logged).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public static bool PaysForTests;
		public static readonly List<string> Owned = new List<string>();

		/// <summary>
		/// Unity invokes the Java method through JNI; this stub answers InitBill and TryBuy by
		/// messaging AndroidHub and only logs the rest.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			GameObject hub = GameObject.Find("AndroidHub");
			switch (methodName)
			{
				case "InitBill":
					hub?.SendMessage("CheckPurchaseDone", string.Join(":", Owned));
					break;
				case "TryBuy":
					string sku = args.Length > 0 ? args[0] as string : null;
					if (PaysForTests)
					{
						if (!Owned.Contains(sku)) Owned.Add(sku);
						hub?.SendMessage("BuyDone", sku);
					}
					else hub?.SendMessage("BillUtilPurchaseError", "unpaid");
					break;
				default:
					Debug.Log(("Android " + methodName + " " + string.Join(" ", args)).TrimEnd());
					break;
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
		public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) && fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject() : default;
	}
}
