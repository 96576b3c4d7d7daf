namespace TownOfImpostors
{
    /// <summary>
    /// The role whose players see a custom button; CustomButton.ButtonEnabled switches on it.
    /// </summary>
    public enum ButtonCategory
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
