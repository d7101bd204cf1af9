/*
 * A toggle for one hero in the hero room that raises OnHeroSelected with its heroIndex when turned
 * on; turning it off raises nothing. IsHeroChoosen shows or hides the check object and reads false
 * when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hero toggle prefab. Prefab can be customized in editor.
/// </summary>
public partial class UIHeroSelector : MonoBehaviour
{
    [Header("editor")]
    public Toggle toggle;
    public Image thumbnail;

    /// <summary>
    /// -1 means unassigned, and no event is raised until a non-negative index is set.
    /// </summary>
    public int heroIndex = -1;

    public bool IsHeroChoosen 
    { 
        get 
        {
            if (check == null)
                return false;

            return check.activeSelf; 
        }
        set
        {
            if (check != null)
                check.SetActive (value);
        }
    }

    public UnityEventInt OnHeroSelected = new UnityEventInt();

    void Reset()
    {
    }

    void Awake()
    {
        if (toggle != null)
            toggle.onValueChanged.AddListener(OnValueCHanged);
    }   

    void OnValueCHanged(bool value)
    {
        // Only the switch to on with a valid index notifies listeners.
        if (value && heroIndex >= 0)
        {
            OnHeroSelected.Invoke(heroIndex);
        }
    }
}
