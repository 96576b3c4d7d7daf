namespace TownOfImpostors.Composer
{
    /// <summary>
    /// How an option is shown and stepped: on/off, a count, seconds or a percentage.
    /// </summary>
    public enum OptionType
    {
        Toggle,
        Number,
        NumberCD,
        Percentage
    }
}
