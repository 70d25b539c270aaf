/// <summary>
/// Music ids for the shared-stage screens.
/// </summary>
public static class MUSIC {
	public const int GOT_THE_BEST = 7;
}
