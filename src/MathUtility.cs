/// <summary>
/// Gives PI as a float constant, cast from the double System.Math.PI.
/// </summary>
public static class MathUtility {
	public const float PI = (float)System.Math.PI;
}
