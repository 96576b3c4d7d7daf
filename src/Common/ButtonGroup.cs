namespace TownOfImpostors.Common
{
    /// <summary>
    /// Button group. None is zero and stays out of the group layout.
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
