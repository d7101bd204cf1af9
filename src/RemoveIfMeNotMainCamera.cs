/*
 * On Awake, immediately destroys its object when a main camera exists and belongs to another
 * object.
 */
using UnityEngine;

public class RemoveIfMeNotMainCamera : MonoBehaviour
{
    private void Awake()
    {
        var cam = Camera.main;
        if (cam == null || cam.gameObject == gameObject)
            return;
        DestroyImmediate(gameObject);
    }
}
