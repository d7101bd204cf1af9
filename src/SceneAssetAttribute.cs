using UnityEngine;

/// <summary>
/// Inspector hint: the marked string holds a scene name, picked from the scene assets. No effect at
/// run time.
/// </summary>
public class SceneAssetAttribute : PropertyAttribute
{
}
