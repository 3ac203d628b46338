// Stand-in for the AppsFlyer SDK: events are written to the log; receipt validation refuses every
// receipt and reports it by SendMessage to the error method of the listener object named in
// createValidateInAppListener.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	static string mListener;
	static string mErrorMethod;

	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		mListener = aObject;
		mErrorMethod = callbackFailedMethod;
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
	{
		string error = "receipt refused: no payment was made (price " + price + " " + currency + ")";
		Debug.Log("AppsFlyer: " + error);
		foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
		{
			if (t.gameObject.name == mListener)
			{
				t.gameObject.SendMessage(mErrorMethod, error);
				return;
			}
		}
		Debug.Log("AppsFlyer: no listener object named " + mListener);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		List<string> values = new List<string>();
		foreach (KeyValuePair<string, string> pair in eventValues)
		{
			values.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("AppsFlyer event " + eventName + ": " + string.Join(", ", values));
	}
}
