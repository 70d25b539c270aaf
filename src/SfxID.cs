/// <summary>
/// Sound effect ids for the shop and goal screens, numbered like the same events elsewhere.
/// </summary>
public enum SfxID {
	Start = 4,
	CoinA = 5,
	ScoreA = 10,
	Error = 12,
	Advents = 12,
	Decide = 16,
}
