// Stand-in for the Flurry analytics service (its SDK's enums are src/Analytics/Enums.cs): each event
// is written to the log instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
	public sealed class Flurry
	{
		// Flurry takes at most 10 parameters per event.
		const int MaxParams = 10;

		public static Flurry Instance { get; } = new Flurry();

		public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			if (parameters.Count > MaxParams)
			{
				Debug.Log("Flurry event " + eventName + " discarded: " + parameters.Count + " parameters");
				return EventRecordStatus.ParamsCountExceeded;
			}
			List<string> values = new List<string>();
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				values.Add(pair.Key + "=" + pair.Value);
			}
			Debug.Log("Flurry event " + eventName + ": " + string.Join(", ", values));
			return EventRecordStatus.Recorded;
		}
	}
}
