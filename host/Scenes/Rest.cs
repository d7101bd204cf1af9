// [Rest]'s scenes: the jalteren demo (job 26, host/Scenes/Jalteren.cs) and the debug scene (job 27).
namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterRest()
        {
            Add("Jalteren", Jalteren);
            RegisterDebug();
        }

        // The debug scene registers itself here, from its own file.
        static partial void RegisterDebug();
    }
}
