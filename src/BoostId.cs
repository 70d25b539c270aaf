/// <summary>
/// The weapon boosts, numbered like Game.Boost.
/// </summary>
public enum BoostId {
	Kanife = 3,
	Bomb = 5,
}
