namespace TownOfImpostors
{
    /// <summary>
    /// The role whose players see a custom button; PrinterPredicate.ButtonEnabled switches on it.
    /// </summary>
    public enum TextViewInitFlagsPrivate
    {
        None,
        Crew,
        Impostor,
        Doctor,
        Agent,
        Arsonist,
        Trickster,
        Operative,
        Jester
    }
}
