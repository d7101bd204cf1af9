using UnityEngine;

/// <summary>
/// A VIP player's bonus: while a VIPManager is in the scene, level rewards are multiplied by its
/// rewardRatio; without one RewardRatio is 1.
/// </summary>
public class VIPManager : NullableSingleton<VIPManager>
{
    public float rewardRatio = 2f;

    public static float RewardRatio { get { return Instance ? Instance.rewardRatio : 1f; } }
}
