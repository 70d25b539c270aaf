/*
 * Spawns a sky backdrop from a prefab chosen by type name or passed in, then parents it to the
 * main camera, sets it back in depth and scales it with the camera's zoom.
 */
using UnityEngine;

public class BGSky {	
	public enum Type {Blue,SunSet,White,Red,BeachSunSet,Morning,Neon,NightBlue,Total};
	public static GameObject Create(Type type){
		GameObject sky = Object.Instantiate(Resources.Load("Prefab/BGSky/BGSky" + type.ToString(),typeof(GameObject))) as GameObject;
		Init(sky);
		return sky;
	}

	public static GameObject Create(GameObject prefab){
		GameObject sky = Object.Instantiate(prefab);
		Init(sky);
		return sky;
	}

	private static void Init(GameObject o){
		o.transform.parent = Camera.main.transform;
		// With an unrotated, unscaled camera this puts the sky at world z 50.
		o.transform.localPosition = new Vector3(0, 0, 50 - Camera.main.transform.position.z);
		// The factor is 1 at orthographic size 80, so at size 160 the sky is doubled.
		float s = Camera.main.orthographicSize / 80f;
		Vector3 scale = o.transform.localScale * s;
		o.transform.localScale = scale;
	}
}
