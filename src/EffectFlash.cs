/*
 * A flash sprite placed at a point with scale size/14. It destroys itself on its first GameUpdate.
 */
using UnityEngine;

public class EffectFlash : GameBehaviour
{
    public static EffectFlash Create(float x, float y, float size = 48f)
    {
        EffectFlash instance = (Instantiate(Resources.Load("Prefab/EffectFlash", typeof(GameObject))) as GameObject).GetComponent<EffectFlash>();
        instance.Init(x, y, size);

        return instance;
    }

    void Init(float x, float y, float size)
    {
        transform.position = new Vector3(x, y, transform.position.z);
        // For example, the default size of 48 gives a scale of about 3.43.
        float scale = size * (1f / 14f);
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    public override void GameUpdate()
    {
        Destroy(gameObject);
    }
}
