/*
 * Drives the map editor each frame. It scrolls the camera from the pad vector and turns touches
 * into tile edits on EditMap. Nothing happens while the game is paused. Tiles are 16 pixels, and
 * the camera position is added to touch coordinates to get map pixels.
 */
using UnityEngine;

public class EditField : MonoBehaviour
{
	public EditMover editMover;
	public EditSelector editSelector;
	public EditPicker editPicker;
    
    public const int prio = 100;
	
	UITouch.TouchArea   area;
	
	int prevIx;
	int prevIy;
	
	void Start()
	{
		UITouch.Create();
		area = UITouch.This.AddTouchArea(Vector2.zero,240f,160f,prio);
	}

	// Update is called once per frame
	void Update()
	{
	    if ( GameBehaviour.pause )
	        return;
	 
	    PadScroll();
		TouchEdit();
	}
	
	void PadScroll( )
	{
	    Vector2 p = (Vector2)CameraUtil.mainP + editMover.vector * 5.0f;
	    p.x = Mathf.Clamp( p.x, 0, EditMap.I.Wide() * 16f );
	    // The hard clamp allows y from 72 to High*16-88; the next two lines then ease y by 1/16
	    // per frame into 80..High*16-96, e.g. y=72 becomes 72.5.
	    p.y = Mathf.Clamp( p.y, 72f, EditMap.I.High() * 16f - 80f - 8f );
        
	    float v = Mathf.Clamp( p.y, 80f, EditMap.I.High() * 16f - 80f - 8f - 8f );
	    p.y += ( v - p.y ) * 0.0625f;
        
	    CameraUtil.SetMainP( p );
	}

	void TouchEdit()
	{
		if ( area.Touch() )
		{
			Vector2 tp = (Vector2)CameraUtil.mainP + area.touchP;
	        
			// Tiles are centred on multiples of 16: x=23 gives floor(31/16)=1, x=24 gives tile 2.
			int ix = Mathf.FloorToInt((tp.x+8.0f)/16.0f);
			int iy = Mathf.FloorToInt((tp.y+8.0f)/16.0f);
	        
			// Acting only on a new press or a change of tile makes a drag paint each tile once,
			// not once per frame.
			if ( area.Press() || prevIx!=ix || prevIy!=iy )
			{
				prevIx = ix;
				prevIy = iy;
	            
				// The uint cast turns negative indices into huge values, so one comparison rejects
				// both sides.
				if ( (uint)ix < EditMap.I.Wide() && (uint)iy < EditMap.I.High() )
				{
			        if ( editPicker.IsPicking() )
			            editPicker.SetChip( EditMap.I.GetChip(ix,iy) );
			        else
						EditMap.I.SetChipBlock( ix, iy, editSelector.Chip() );
				}
			}
		}
	}
}
