namespace TownOfImpostors.Composer
{
    /// <summary>
    /// Modifier key of CustomRoles.Modifiers.
    /// </summary>
    public enum ModifierType
    {
        Lovers
    }
}
