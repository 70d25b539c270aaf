// Stand-in for the Unity engine: Coroutine and WaitForSeconds. A routine resumes once a frame after the
// scripts' Update (yield return null), or after a wait.
using System;
using System.Collections;

namespace UnityEngine {
	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		double waitUntil;
		internal int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready {
			get { return EngineHost.now >= waitUntil - 1e-6; }
		}

		// Runs the routine to its next yield.
		internal void Step() {
			lastFrame = EngineHost.frame;
			try {
				done = !routine.MoveNext();
			} catch (Exception ex) {
				EngineHost.Report(ex);
				done = true;
				return;
			}
			if (!done && routine.Current is WaitForSeconds)
				waitUntil = EngineHost.now + ((WaitForSeconds)routine.Current).seconds;
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
