// Stand-in for the Unity engine: the attributes the game puts on its scripts.
using System;

namespace UnityEngine {
	// Marks a private field as filled in from the scene (Instantiate copies it).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	// Has no effect outside the editor.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}
}
