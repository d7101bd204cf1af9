/*
 * On Awake, overwrites the world position only on axes whose effect flag is set, taking those axes
 * from newPosition and keeping the rest.
 */
using UnityEngine;

public partial class SetWorldPositionOnAwake : MonoBehaviour {
    public bool effectX, effectY, effectZ;

    public SetWorldPositionOnAwake()
    {
        newPosition = Vector3.zero;
    }

    void Awake ()
    {
        transform.position = new Vector3(
            effectX ? newPosition.x : transform.position.x,
            effectY ? newPosition.y : transform.position.y,
            effectZ ? newPosition.z : transform.position.z);
    }
}
