namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Role key of ValTaskComp.m_Listener, in the order of MerchantTask.m_DecoratorTask.
    /// </summary>
    public enum TabAppearance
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
