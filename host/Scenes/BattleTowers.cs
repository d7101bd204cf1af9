// The Towers part of the battle: the pointer (taps on the ground and on objects), the tower menu that follows a tapped
// tower place, the hint markers over empty places; and in the levels, the ground and the tower places.
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The layer of the ground's collider (what PointerSelector's ground raycast hits).</summary>
        public static readonly int GroundLayer = LayerMask.Register("Ground");

        static partial void BattleTowers(Transform canvas, Transform hud)
        {
            Go("PointerSelector").Add<PointerSelector>(p =>
            {
                p.groundLayers = 1 << GroundLayer;
                p.objectsLayers = ~(1 << GroundLayer);
            });

            Go("TowerFocuses", hud, true).Add<UIItemsFocus>(f =>
            {
                f.waitTime = 3;
                f.activateTime = 0.5f;
                f.focusTime = 4;
                f.Set("_prefabTowerFocus", TowerFocusPrefab);
            });

            var menu = Go("TowerMenu", canvas, true);
            menu.Add<RectTransformFollowTransform>(f => f.removeIfNoTarget = false);
            var buttons = Go("TowerButtons", menu.transform, true);
            var info = Go("TowerInfo", menu.transform, true).Add<UITowerMenuInfo>(i =>
            {
                i.title = Label("TowerName", i.transform);
                i.damage = TowerProperty("Damage", i.transform);
                i.radius = TowerProperty("Radius", i.transform);
                i.health = TowerProperty("Health", i.transform);
            });
            menu.Add<UITowerMenu>(m =>
            {
                m.towerMenuButtonPrefab = TowerMenuButtonPrefab;
                m.buttonsPivot = buttons.transform;
                m.towerMenuInfo = info;
                m.sellTowerIcon = Data.Icon("Sell");
                m.upgradeIcon = Data.Icon("Upgrade");
                m.lockedIcon = Data.Icon("Locked");
            });
        }

        static UITowerInfoPropery TowerProperty(string name, Transform parent)
        {
            var row = Go(name + "Row", parent, true);
            var upgrade = Go("Better", row.transform, true);
            upgrade.Add<Image>(i => i.sprite = Data.Icon("Better"));
            return row.Add<UITowerInfoPropery>(p =>
            {
                p.icon = Go("Icon", row.transform, true).Add<Image>();
                p.valueText = Label(name, row.transform);
                p.upgradeIcon = upgrade;
            });
        }

        static UITowerMenuButton s_TowerMenuButton;
        static UITowerMenuButton TowerMenuButtonPrefab => s_TowerMenuButton ?? (s_TowerMenuButton = Prefab("TowerButton", go =>
        {
            var check = Go("Check", go.transform, true);
            check.Add<Image>(i => i.sprite = Data.Icon("Check"));
            check.SetActive(false);
            go.Add<UITowerMenuButton>(b =>
            {
                b.rectTransform = (RectTransform)go.transform;
                b.button = go.Add<Image>().gameObject.Add<Button>();
                b.icon = Go("Icon", go.transform, true).Add<Image>();
                b.price = Label("Price", go.transform);
                b.checkIcon = check;
            });
        }, true).GetComponent<UITowerMenuButton>());

        /// <summary>A hint marker: follows its tower place, its animator's "activate" shows it.</summary>
        static GameObject s_TowerFocus;
        static GameObject TowerFocusPrefab => s_TowerFocus ?? (s_TowerFocus = Prefab("TowerFocus", go =>
        {
            go.Add<Image>();
            go.Add<Animator>().AddParameter("activate", AnimatorControllerParameterType.Bool);
            go.Add<RectTransformFollowTransform>();
        }, true));

        /// <summary>The level's ground and its tower places: each child of `places` becomes a place of the team its
        /// object is tagged with (TeamA if untagged): a slot you tap (its collider), a pivot for the tower, a selection marker
        /// and the attack area preview.</summary>
        static partial void LevelTowers(string level, Transform places)
        {
            var ground = Go("Ground");
            ground.layer = GroundLayer;
            ground.Add<BoxCollider>(b => { b.size = new Vector3(100, 1, 100); b.center = new Vector3(0, -0.5f, 0); });
            foreach (Transform place in places)
            {
                if (place.CompareTag("Untagged")) place.gameObject.tag = "TeamA";
                place.gameObject.Add<BoxCollider>(b => { b.size = new Vector3(2, 0.5f, 2); b.center = new Vector3(0, 0.25f, 0); });
                var pivot = Go("TowerPivot", place);
                var marker = Go("Selection", place);
                marker.SetActive(false);
                var area = Go("AttackArea", place);
                area.Add<MeshRenderer>();
                area.SetActive(false);
                place.gameObject.Add<TowerPlace>(p =>
                {
                    p.towerPivot = pivot.transform;
                    p.Set("centerOffset", new Vector3(0, 0.5f, 0));
                    p.selectionMarker = marker;
                    p.attackArea = area.transform;
                });
            }
        }
    }
}
