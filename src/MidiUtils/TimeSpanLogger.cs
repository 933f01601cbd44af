/*
 * Times nested pieces of work: Begin pushes the current time and EndAndLog pops the latest one, so
 * each EndAndLog closes the most recent Begin that is still open.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// Dependencies: DateTime, Debug
namespace MidiUtils
{
	public static class TimeSpanLogger
	{
		private static Stack<System.DateTime> befores = new Stack<System.DateTime>();

		public static void Begin()
		{
			befores.Push(System.DateTime.Now);
		}
		
		/// <summary>
		/// Ends the time measure and prints the difference.
		/// </summary>
		/// <param name="whatsDone">A message what was done. + duration will be printed.</param>
		public static void EndAndLog(string whatsDone)
		{
			var span = System.DateTime.Now - befores.Pop();
			Debug.Log(whatsDone + " in " + (int)span.TotalSeconds + " seconds and " + span.Milliseconds + " miliseconds.");
		}
	}
}
