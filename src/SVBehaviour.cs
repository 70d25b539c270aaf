/*
 * Base behaviour giving shared callback delegate types and a ratio that is clamped to 0..1 and
 * returns 0 for a zero denominator.
 */
using UnityEngine;
using NCMB;

public class SVBehaviour : MonoBehaviour
{
	public delegate void	SVSucceed ();
	public delegate void    SVErrorOK ();

	public static float Rate (float numerator, float denominator)
	{
		if (denominator == 0)
			return 0;
		return Mathf.Clamp01 (numerator / denominator);
	}
}
