namespace TDCore
{
    /// <summary>
    /// Holds the game's data assets for everyone to reach; present only where a scene places it.
    /// </summary>
    public class Infos : NullableSingleton<Infos>
    {
        public LevelsInfo levelsInfo;
        public HeroesInfo heroesInfo;
        public AbilitiesInfo abilitiesInfo;
        public TowersInfo towersInfo;
    }
}
