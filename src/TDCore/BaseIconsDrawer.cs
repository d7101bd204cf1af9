using UnityEngine;

namespace TDCore
{
    public partial class BaseIconsDrawer : MonoBehaviour
    {
        void Start()
        {
            if (baseIcon == null || PathsContainer.Instances.Count == 0)
                return;
            
            foreach (var ln in PathsContainer.Instances.Values)
            {
                foreach (var path in ln)
                {
                    if (!path.ShowBaseIcon)
                        continue;

                    GameObject obj = Instantiate(baseIcon, transform, false);
                    obj.transform.position = path.GetBaseIconPosition();
                }
            }
        }
    }
}
