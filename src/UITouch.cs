using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch input for every scene. A touch is turned into the 240x160 view's units with (0,0) at
/// the camera centre and goes to the area of the lowest prio that contains it. An area's keyCode
/// key works like a touch on that area. The areas are refreshed on the first read in a frame.
/// </summary>
public class UITouch : MonoBehaviour {
	public enum State {
		None,
		Press,		// touched this frame
		Touch,		// held after the first frame
		Release,	// let go this frame
	}

	public class TouchArea {
		internal UITouch owner;
		public Vector2 center;
		public float w05;
		public float h05;
		public int prio;
		public KeyCode keyCode;
		State _state;
		Vector2 _touchP;
		Vector2 _touchV;

		public State state { get { owner.Refresh(); return _state; } }
		public Vector2 touchP { get { owner.Refresh(); return _touchP; } }
		// Movement of touchP this frame.
		public Vector2 touchV { get { owner.Refresh(); return _touchV; } }

		public bool Press() {
			return state == State.Press;
		}

		public bool Touch() {
			State s = state;
			return s == State.Press || s == State.Touch;
		}

		// A zero height is as high as the width.
		internal bool Contains( Vector2 p ) {
			float h = h05 > 0 ? h05 : w05;
			return Mathf.Abs( p.x - center.x ) <= w05 && Mathf.Abs( p.y - center.y ) <= h;
		}

		internal void Set( bool touched, Vector2 p ) {
			bool was = _state == State.Press || _state == State.Touch;
			if ( touched ) {
				_touchV = was ? p - _touchP : Vector2.zero;
				_touchP = p;
				_state = was ? State.Touch : State.Press;
			} else {
				_touchV = Vector2.zero;
				_state = was ? State.Release : State.None;
			}
		}
	}

	public static UITouch This { get; private set; }

	List<TouchArea> areas = new List<TouchArea>();
	int refreshFrame = -1;

	// Creates the one instance once; later calls return it.
	public static UITouch Create() {
		if ( This == null ) {
			This = new GameObject( "UITouch" ).AddComponent<UITouch>();
		}
		return This;
	}

	void Awake() {
		This = this;
	}

	public TouchArea AddTouchArea( Vector2 center, float w, float h, int prio = 0 ) {
		TouchArea area = new TouchArea();
		area.owner = this;
		area.center = center;
		area.w05 = w * 0.5f;
		area.h05 = h * 0.5f;
		area.prio = prio;
		areas.Add( area );
		return area;
	}

	void Update() {
		Refresh();
	}

	void Refresh() {
		if ( refreshFrame == Time.frameCount ) {
			return;
		}
		refreshFrame = Time.frameCount;

		// The mouse (or a finger) in view units around the camera centre.
		TouchArea hit = null;
		Vector2 p = Vector2.zero;
		if ( Input.GetMouseButton( 0 ) ) {
			float scale = CameraUtil.resolutionScale > 0 ? CameraUtil.resolutionScale : Screen.height / 160f;
			Vector3 m = Input.mousePosition;
			p = new Vector2( (m.x - Screen.width * 0.5f) / scale, (m.y - Screen.height * 0.5f) / scale );
			foreach ( TouchArea area in areas ) {
				if ( area.Contains( p ) && (hit == null || area.prio < hit.prio) ) {
					hit = area;
				}
			}
		}
		foreach ( TouchArea area in areas ) {
			if ( area == hit ) {
				area.Set( true, p );
			} else if ( area.keyCode != KeyCode.None && Input.GetKey( area.keyCode ) ) {
				area.Set( true, area.center );
			} else {
				area.Set( false, p );
			}
		}
	}
}
