// Stand-in for the Unity engine: Animator and AnimatorStateInfo. No clips are played: the animator keeps
// the bools it is given, and its one state lasts a second, so normalizedTime grows by speed each second.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Animator : Behaviour {
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] float m_Speed = 1f;
		[NonSerialized] float stateTime;

		public float speed {
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public void SetBool(string name, bool value) {
			bools[name] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo(stateTime);
		}

		// Also run by the engine every frame while the object is active.
		public void Update(float deltaTime) {
			stateTime += deltaTime * m_Speed;
		}
	}

	public struct AnimatorStateInfo {
		readonly float m_NormalizedTime;

		internal AnimatorStateInfo(float normalizedTime) {
			m_NormalizedTime = normalizedTime;
		}

		public float normalizedTime {
			get { return m_NormalizedTime; }
		}
	}
}
