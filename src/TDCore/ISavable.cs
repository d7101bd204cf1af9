namespace TDCore
{
    /// <summary>
    /// A part of the progress that SaveManager keeps under SaveId: Serialize gives its data as a
    /// string, Deserialize restores it (false when the data is unusable) and Initialize sets up a
    /// new game when there is nothing to load.
    /// </summary>
    public interface ISavable
    {
        string SaveId { get; }
        string Serialize();
        bool Deserialize(string serialized);
        void Initialize();
    }
}
