/*
 * At start, spawns a copy of baseIcon under this object for each path in each PathsContainer
 * instance that has ShowBaseIcon set, placed at that path's base icon position.
 */
using UnityEngine;

namespace TDCore
{
    public partial class BaseIconsDrawer : MonoBehaviour
    {
        void Start()
        {
            if (baseIcon == null || PathsContainer.Instances.Count == 0)
                return;
            
            foreach (var container in PathsContainer.Instances.Values)
            {
                foreach (var path in container)
                {
                    if (!path.ShowBaseIcon)
                        continue;

                    GameObject icon = Instantiate(baseIcon, transform, false);
                    icon.transform.position = path.GetBaseIconPosition();
                }
            }
        }
    }
}
