// Stand-in for Thread Ninja (CielaSpike): a coroutine whose steps run on a worker thread until it
// yields Ninja.JumpToUnity, and on the main thread after that. While a worker step runs, each frame
// waits for it at most one frame's time, as a frame of the real player would last.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpToUnity = new object();

		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(RunAsync(routine));
		}

		private static IEnumerator RunAsync(IEnumerator routine)
		{
			bool onWorker = true;
			while (onWorker)
			{
				Task<bool> step = Task.Run(() => routine.MoveNext());
				while (!step.Wait(TimeSpan.FromSeconds(Engine.FRAME_TIME))) yield return null;
				if (!step.Result) yield break;
				onWorker = routine.Current != JumpToUnity;
			}
			while (routine.MoveNext()) yield return routine.Current;
		}
	}
}
