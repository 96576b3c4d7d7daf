namespace TownOfImpostors.Composer
{
    /// <summary>
    /// How an option is shown and stepped: on/off, a count, seconds or a percentage.
    /// </summary>
    public enum InheritAttributes
    {
        Toggle,
        Number,
        NumberCD,
        Percentage
    }
}
