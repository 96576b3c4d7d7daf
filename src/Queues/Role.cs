namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Role key of CustomRoles.Roles, in the order of RoleInfo.Id.
    /// </summary>
    public enum Role
    {
        Crewmate,
        Impostor,
        Sheriff,
        Doctor,
        Jester,
        Agent,
        Detective,
        Plumber,
        Arsonist,
        Informant,
        Trickster,
        Operative
    }
}
