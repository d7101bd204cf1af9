namespace TDCore
{
    /// <summary>
    /// The boosts: each name is also the id of the resource that counts how many are left.
    /// </summary>
    public enum GameBoosts { Turret, AirStrike, Mine, Sabotage }
}
