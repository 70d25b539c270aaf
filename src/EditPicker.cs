/*
 * A toggle for pick mode. Pressing its touch area flips picking, and while picking is on this
 * sprite and the sky sprite are tinted bluish. Choosing a different chip in the selector turns
 * picking off. SetChip passes a chip to the selector, and picking stays on only if the selector's
 * list does not contain that chip.
 */
using UnityEngine;

public class EditPicker : MonoBehaviour
{
    // Link
    public EditSelector editSelector;
    public SpriteRenderer srSky;
    // Cache
    private UITouch.TouchArea area;
    // Parameter
    private const int prio = 98;

    // Const
    public float wide;
    public float high;
    // In/Out
    private SpriteRenderer sr;
    private bool picking;
    private Map.Chip prevChip;

    void Start()
    {
        // After reparenting, the old world position is used as the local offset from the camera,
        // so the picker moves with the view.
        if (transform.parent != Camera.main.transform) {
            Vector3 p = transform.position;
            transform.parent = Camera.main.transform;
            transform.localPosition = p;
        }
        sr = GetComponent<SpriteRenderer>();
        // A size left at 0 in the Inspector falls back to the sprite's bounds plus 16.
        if (wide == 0) {
            wide = GetComponent<Renderer>().bounds.size.x + 16;
        }
        if (high == 0) {
            high = GetComponent<Renderer>().bounds.size.y + 16;
        }
        UITouch.Create();
        area = UITouch.This.AddTouchArea(transform.localPosition, wide, high, prio);
    }
    void Update()
    {
        if (prevChip != editSelector.Chip()) {
            prevChip = editSelector.Chip();
            picking = false;
        }
        if (area.Press()) {
            picking = !picking;
            if (picking) {
                SoundManager.I.SoundPlay(18, 0.8f);
            }
        }
        sr.color = srSky.color = picking ? new Color(0.7f, 0.7f, 0.9f) : Color.white;
    }
    public bool IsPicking()
    {
        return picking;
    }
    public void SetChip(Map.Chip chip)
    {
        // A successful pick turns picking off.
        picking = !editSelector.SetPickedChip(chip);
    }
}
