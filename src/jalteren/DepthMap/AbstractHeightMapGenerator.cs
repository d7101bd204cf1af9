/*
 * Base for components that supply a height map as a general Texture.
 */
using UnityEngine;

namespace jalteren.DepthMap
{

    public abstract class AbstractHeightMapGenerator : MonoBehaviour
    {
        public abstract Texture GetHeightMap();
    }
}
