/*
 * When the nearest Death component above fires OnWillDie, this object is detached to the scene
 * root with its world pose kept, so it outlives the dying parent, and it is optionally destroyed
 * after destroyDelay seconds.
 */
using TDCore;
using UnityEngine;

public class ExludeFromParentOnDeath : MonoBehaviour
{
    private Death death;

    public bool destroySelfAfterExlude = true;
    public float destroyDelay = 5f;

    private void Awake()
    {
        death = GetComponentInParent<Death>();
        if (death != null)
        {
            death.OnWillDie.AddListener(BeforeTargetDestroyed);
        }
    }

    private void BeforeTargetDestroyed()
    {
        if (death != null)
        {
            transform.SetParent(null, true);
            if (destroySelfAfterExlude)
            {
                Destroy(gameObject, destroyDelay);
            }
        }
    }
}
