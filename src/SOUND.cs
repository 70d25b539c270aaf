/// <summary>
/// Sound effect ids for the shared-stage screens, numbered like the same events elsewhere.
/// </summary>
public static class SOUND {
	public const int CURSOR = 4;
	public const int BEAM = 4;
	public const int PICKUP = 5;
	public const int MYDIE = 12;
	public const int POWERUP = 16;
	public const int TIME_OUT = 26;
}
