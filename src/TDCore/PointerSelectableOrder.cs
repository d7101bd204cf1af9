using UnityEngine;

namespace TDCore
{
	/// <summary>
	/// Controls rendering order of pointer selectable object (towers, rallypoints)
	/// </summary>
	public class PointerSelectableOrder : MonoBehaviour
	{
		public int order;
	}
}
