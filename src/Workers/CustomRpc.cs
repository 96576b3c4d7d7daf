namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Custom RPC ids, sent as a byte; the numbers are those RpcHandler writes.
    /// </summary>
    public enum CustomRpc
    {
        DragBody = 140,
        DropBody = 141,
        RevivePlayer = 142,
        SetRoles = 143,
        VersionHandshake = 144,
        SyncSettings = 145,
        SheriffKill = 146,
        ActivateDisguise = 147,
        DeactivateDisguise = 148,
        ClearAllDisguises = 149,
        DisposeBody = 150,
        DropAllBodies = 151,
        Ignite = 152,
        ImpostorFriendlyFire = 153,
        CreateDecoy = 154,
        DestroyDecoy = 155,
        MurderDecoy = 156,
        SwapDecoy = 157,
        JesterBloodyPrintsOn = 158,
        JesterBloodyPrintsOff = 159
    }
}
