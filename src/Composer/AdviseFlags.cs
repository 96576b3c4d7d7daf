namespace TownOfImpostors.Composer
{
    /// <summary>
    /// Modifier key of ValTaskComp._Printer.
    /// </summary>
    public enum AdviseFlags
    {
        Lovers
    }
}
