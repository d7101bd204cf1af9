using UnityEngine;

/// <summary>
/// Inspector hint: the marked list or array is always shown unfolded. No effect at run time.
/// </summary>
public class AlwaysFoldoutAttribute : PropertyAttribute
{
}
