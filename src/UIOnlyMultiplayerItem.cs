/*
 * Hides its object at Awake when the current level is singleplayer.
 */
using TDCore;
using UnityEngine;

public class UIOnlyMultiplayerItem : MonoBehaviour {

	void Awake()
    {
        gameObject.SetActive(!BattleManager.currentLevel.IsSingleplayer);
    }
}
