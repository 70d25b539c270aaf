/// <summary>
/// Xorshift random generator; setting sThis.seed restarts the same sequence for the same key.
/// </summary>
public class Rand {
	public static Rand sThis = new Rand();

	uint _seed;
	uint state;

	public Rand() {
		seed = 0;
	}

	public uint seed {
		get { return _seed; }
		set {
			_seed = value;
			// Xorshift never leaves zero, so a zero key starts from a fixed non-zero state.
			state = value != 0 ? value : 2463534242u;
		}
	}

	uint Next() {
		state ^= state << 13;
		state ^= state >> 17;
		state ^= state << 5;
		return state;
	}

	// 0..int.MaxValue, never negative.
	public static int I() {
		return (int)(sThis.Next() >> 1);
	}

	// 0..1
	public static float FU() {
		return (float)I() / int.MaxValue;
	}

	// -1..1
	public static float FS() {
		return FU() * 2 - 1;
	}
}
