/*
 * Measures real time since construction or the previous Flush; each Flush returns that span and
 * restarts the count.
 */
using System;
using UnityEngine;

public class TotalPlayedTimeTracker
{
	private float _start;

	public TotalPlayedTimeTracker()
	{
		_start = Time.realtimeSinceStartup;
	}

	public TimeSpan Flush()
	{
		var timeElapsed = Time.realtimeSinceStartup - _start;
		_start = Time.realtimeSinceStartup;

		return TimeSpan.FromSeconds(timeElapsed);
	}
}
