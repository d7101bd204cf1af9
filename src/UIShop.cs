using TDCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

/// <summary>
/// Shop panel.
/// </summary>
public class UIShop : MonoBehaviour
{
	[Serializable]
	public class SceneTabsFilter
	{
		/// <summary>
		/// Name of the scene.
		/// </summary>
		public string sceneName;
		/// <summary>
		/// Array of indices of the tabs being enabled in this scene.
		/// </summary>
		public int[] enabledTabs;
	}

	public static int RequestTabIndex = -1;

	/// <summary>
	/// All tabs.
	/// </summary>
	public Toggle[] tabs;
	/// <summary>
	/// All filters, combinding specific scenes with tabs.
	/// </summary>
	public SceneTabsFilter[] filters;

	/// <summary>
	/// Pause battle while shown.
	/// </summary>
	void OnEnable ()
	{
		BattleManager battleManager = BattleManager.Instance;

		if (battleManager)
		{
			battleManager.Pause = true;
		}
	}

	/// <summary>
	/// Continue battle.
	/// </summary>
	void OnDisable ()
	{
		BattleManager battleManager = BattleManager.Instance;

		if (battleManager)
		{
			battleManager.Pause = false;
		}
	}
	/// <summary>
	/// Select concrete tab (if requested).
	/// Disable and enable tabs according to the current scene.
	/// </summary>
	void Start ()
	{
		if (RequestTabIndex >= 0)
		{
			tabs[Mathf.Min(RequestTabIndex, tabs.Length - 1)].isOn = true;

			RequestTabIndex = -1;
		}

		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			string curSceneName = SceneManager.GetSceneAt(i).name;
			SceneTabsFilter filter = filters.FirstOrDefault(f => f.sceneName == curSceneName);

			if (filter == null) continue;

			for (int j = 0; j < tabs.Length; j++)
			{
				tabs[j].gameObject.SetActive(filter.enabledTabs.Contains(j));
			}

			break;
		}
	}
}
