/*
 * Turns a drag on its sprite into a direction vector that works like a floating joystick. Start
 * registers a touch area as wide as the sprite plus 16, with zero height. Each press moves the
 * pad's center to the finger. A drag shorter than 2 gives a zero vector. Longer drags give a unit
 * direction scaled by the square of distance / 8, and past 8 the center is pulled along behind the
 * finger.
 */
using UnityEngine;

public class EditMover : MonoBehaviour
{
    // Cache
    private SpriteRenderer sprite;
    private UITouch.TouchArea area;
    // Parameter
    private const int prio = 99;
    private const float padRangeMin = 2f;
    private const float padRangeMax = 8f;

    // Const
    public float wide;
    public float high;
    // In
    private Vector2 defaultCenter;
    // Out
    public Vector2 vector;  // -1.0 ~ 1.0

    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        defaultCenter = transform.localPosition;
        UITouch.Create();
        wide = GetComponent<Renderer>().bounds.size.x + 16;
        high = 0;
        area = UITouch.This.AddTouchArea(defaultCenter, wide, high, prio);
    }

    void Update()
    {
        if (GameBehaviour.pause) {
            return;
        }

        vector = Vector2.zero;
        // The center jumps to where the press landed, so each press starts from zero.
        if (area.Press()) {
            area.center = area.touchP;
        }
        if (area.Touch()) {
            Vector2 dv = area.touchP - area.center;
            float r = dv.magnitude;
            if (r >= padRangeMin) {
                vector = dv / r;
                if (r > padRangeMax) {
                    r = padRangeMax;
                    area.center = area.touchP - vector * r;    // r > max
                }
                r = r / padRangeMax;
                // Squaring the distance gives finer control near the center. For example, a drag
                // of 4 gives (4 / 8)² = 0.25, and a drag of 8 or more gives 1.
                r = ExMath.Sqr(r);
                vector *= r;
            }
        } else {
            // Once the finger is released the pad returns to its starting place.
            area.center = defaultCenter;
        }
        transform.localPosition = new Vector3(area.center.x, area.center.y, transform.localPosition.z);
    }
}
