// Stand-in for the Unity engine: Coroutine and WaitForSeconds. A routine resumes once a frame after the
// scripts' Update (yield return null), after a wait, or when a routine it yields has finished.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double waitUntil;
		Coroutine waitFor;
		internal int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready {
			get { return EngineHost.now >= waitUntil - 1e-6 && (waitFor == null || waitFor.done); }
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs nested.
		internal void Step() {
			lastFrame = EngineHost.frame;
			waitFor = null;
			while (true) {
				IEnumerator e = stack.Peek();
				bool more;
				try {
					more = e.MoveNext();
				} catch (Exception ex) {
					EngineHost.Report(ex);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) {
						done = true;
						return;
					}
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) {
					stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
					waitUntil = EngineHost.now + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine)
					waitFor = (Coroutine)y;
				return;
			}
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
