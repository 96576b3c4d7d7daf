namespace TownOfImpostors.Common
{
    /// <summary>
    /// Layout group of a custom button, named after the role whose buttons it holds. None is zero
    /// and stays out of the group layout.
    /// </summary>
    public enum ButtonGroup
    {
        None,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Impostor
    }
}
