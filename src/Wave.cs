/// <summary>
/// Looping music ids for the play scene, in the slots the jingles leave free.
/// </summary>
public enum Wave {
	Evil0 = 1,
	Frog = 4,
	Dog = 5,
}
