/*
 * Draws a fill bar above the runner. Other code sets ratio, which scales the GaugeValue child
 * along x, and each update moves the gauge over Runner.
 */
using UnityEngine;

public class Gauge : GameBehaviour {
	public GameObject GaugeValue;
	public float ratio;
	public static Gauge Create()
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/Gauge", typeof(GameObject ) )) as GameObject;
		Gauge inst = obj.GetComponent< Gauge >();
		inst.Init();
		return inst;
	}
	void Init()
	{
		ratio = 0;
		// Calling GameUpdate here sets the position and fill before the first frame.
		GameUpdate();
	}
	public override void GameUpdate ()
	{
		if( Runner.This ){
			transform.position = Runner.Position() + new Vector3( 0, Runner.Radius() * 1.5f + 1*4, 0 );
		}
		// Offset and scale both follow ratio: 0.5 gives x = -4 with scale 0.5, and 1 gives x = 0
		// with full scale.
		GaugeValue.transform.localPosition = new Vector3( (1f - ratio) * -8, 0, -0.5f );
		GaugeValue.transform.localScale = new Vector3( ratio, 1, 1 );
	}
}
