using UnityEngine;

/// <summary>
/// A map block that the runner can knock from below. A plain Block (the metal cube) does not
/// change; ExBox overrides Knock.
/// </summary>
public class Block : GameBehaviour {
	public virtual bool Knock() {
		return false;
	}
}
