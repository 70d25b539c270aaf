/*
 * Extension helpers that read and write fields of backend objects. They cover string lists, ints
 * stored as longs, and floats stored as fixed-point longs scaled by 1000.
 */
using System.Collections;
using NCMB;

public static class SVExtension
{
	public static string[] GetStrings (this NCMBObject obj, string key)
	{
		ArrayList al = obj [key] as ArrayList;
		// A missing or non-list field yields a one-element array holding "0", never an empty
		// array.
		if (al == null)
			al = new ArrayList { "0" };

		string[] sar = new string[al.Count];
		for (int i = 0; i < al.Count; i ++)
			sar [i] = (string)al [i];
		return sar;
	}

	public const float fixOne = 1000;
	public static float GetFixfloat (long l) { return l * 0.001f; }
	/// <summary>
	/// Truncates toward zero, so 1.2345f is stored as 1234 and reads back as 1.234.
	/// </summary>
	public static long GetFixlong (float f) { return (long)(f * fixOne); }
	public static float GetFixfloat(this NCMBObject obj, string key) { return GetFixfloat ((long)(obj [key])); }
	public static long GetFixlong(this NCMBObject obj, string key) { return (long)(obj[key]); }

	/// <summary>
	/// Increment adds the fixed-point delta, so d = 0.5 adds 500 to the stored long.
	/// </summary>
	public static void IncFixfloat (this NCMBObject obj, string key, float d) { obj.Increment (key, GetFixlong (d)); }
	public static void SetFixfloat (this NCMBObject obj, string key, float f) { obj [key] = GetFixlong (f); }

	public static int GetInt (this NCMBObject obj, string key) { return (int)(long)obj [key]; }
	public static void IncInt (this NCMBObject obj, string key, int a) { obj.Increment (key, (long)a); }
	public static void SetInt (this NCMBObject obj, string key, int v) { obj [key] = (long)v; }
}
