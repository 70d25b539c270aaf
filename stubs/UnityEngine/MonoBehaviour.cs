// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, the base of scripts. The engine calls the
// messages Awake, Start, Update, LateUpdate and OnDestroy by name, public or not, and only the most
// derived declaration of each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The messages a script type declares, in the order of Message.
		internal enum Message { Awake, Start, Update, LateUpdate, OnDestroy }
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

		internal static MethodInfo GetMessage(Type type, Message message) {
			MethodInfo[] found;
			if (!messages.TryGetValue(type, out found)) {
				string[] names = Enum.GetNames(typeof(Message));
				found = new MethodInfo[names.Length];
				for (int i = 0; i < names.Length; i++)
					found[i] = FindMethod(type, names[i]);
				messages[type] = found;
			}
			return found[(int)message];
		}

		// A method without parameters by name, public or not, for Invoke and StartCoroutine.
		internal static MethodInfo FindMethod(Type type, string name) {
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
				if (m != null)
					return m;
			}
			return null;
		}

		// Runs routine up to its first yield now, then on later frames.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null) {
				Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = EngineHost.Call(m, this, null) as IEnumerator;
			return routine != null ? StartCoroutine(routine) : null;
		}

		// Calls the named method (public or not) time seconds later.
		public void Invoke(string methodName, float time) {
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null) {
				Console.Error.WriteLine("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			EngineHost.invokes.Add(new EngineHost.Invocation { target = this, method = m, due = EngineHost.now + time });
		}
	}
}
