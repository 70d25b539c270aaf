/// <summary>
/// The weapon boosts, numbered like Game.Boost.
/// </summary>
public enum BoostId {
	Knife = 3,
	Bomb = 5,
}
