using UnityEngine;

/// <summary>
/// Inspector hint: the marked string holds a tag, picked from the project's tags. No effect at run
/// time.
/// </summary>
public class TagAttribute : PropertyAttribute
{
}
