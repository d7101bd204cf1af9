// The meta menus' sprites: an ability's level badge, empty and full.
using UnityEngine;

namespace Host
{
    public static partial class Data
    {
        public static readonly Sprite BadgeEmpty = Pic("BadgeEmpty");
        public static readonly Sprite BadgeFull = Pic("BadgeFull");
    }
}
