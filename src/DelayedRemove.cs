/*
 * Destroys its GameObject once the per-frame time counter reaches seconds; secondsRemain reports
 * the time left and drops to zero or below at removal.
 */
using UnityEngine;

public class DelayedRemove : MonoBehaviour
{
    [Range(0.01f, 60f)]
    public float seconds = 5f;

    protected float secondsCounter;

    public float secondsRemain
    {
        get
        {
            return seconds - secondsCounter;
        }
    }

    virtual protected void Update()
    {
        if (secondsRemain <= 0)
            Destroy(gameObject);
        secondsCounter += Time.deltaTime;
    }
}
