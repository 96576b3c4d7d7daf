namespace TownOfImpostors.Common
{
    /// <summary>
    /// Layout group of a custom button, named after the role whose buttons it holds. None is zero
    /// and stays out of the group layout.
    /// </summary>
    public enum ButtonGroup
    {
        None,
        Impostor,
        Agent,
        Doctor,
        Arsonist,
        Trickster,
        Operative,
        Jester
    }
}
