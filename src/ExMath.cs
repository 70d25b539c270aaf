using System;
using UnityEngine;

/// <summary>
/// Math helpers; Sqr, Abs and the clamps are also extension methods (x.Clamp(a,b)).
/// </summary>
public static class ExMath {
	public static float Sqr( this float x ) {
		return x * x;
	}

	public static float Abs( this float x ) {
		return x < 0 ? -x : x;
	}

	public static T Clamp<T>( this T v, T min, T max ) where T : IComparable<T> {
		if ( v.CompareTo(min) < 0 ) {
			return min;
		}
		if ( v.CompareTo(max) > 0 ) {
			return max;
		}
		return v;
	}

	// Never below min.
	public static T ClampMin<T>( this T v, T min ) where T : IComparable<T> {
		return v.CompareTo(min) < 0 ? min : v;
	}

	// Never above max.
	public static T ClampMax<T>( this T v, T max ) where T : IComparable<T> {
		return v.CompareTo(max) > 0 ? max : v;
	}

	// Wraps an angle into -PI..PI.
	public static float DeltaRadian( float rad ) {
		rad %= MathUtility.PI * 2;
		if ( rad > MathUtility.PI ) {
			rad -= MathUtility.PI * 2;
		} else if ( rad < -MathUtility.PI ) {
			rad += MathUtility.PI * 2;
		}
		return rad;
	}

	// Cubic Hermite curve from p0 to p1 with the tangents v0 and v1, t in 0..1.
	public static Vector2 Hermite( Vector2 p0, Vector2 p1, Vector2 v0, Vector2 v1, float t ) {
		float t2 = t * t;
		float t3 = t2 * t;
		return p0 * (2 * t3 - 3 * t2 + 1) + v0 * (t3 - 2 * t2 + t) + p1 * (-2 * t3 + 3 * t2) + v1 * (t3 - t2);
	}

	// 1/|v|: v times this has length 1.
	public static float Normalizer( Vector2 v ) {
		return 1f / v.magnitude;
	}

	public static int sec2ms( float sec ) {
		return (int)(sec * 1000);
	}
}
