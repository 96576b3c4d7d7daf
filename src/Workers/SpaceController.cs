namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Custom RPC ids, sent as a byte; the numbers are those RpcHandler writes.
    /// </summary>
    public enum SpaceController
    {
        DragNboy = 140,
        DropNboy = 141,
        ReviveObject = 142,
        AsignComposer = 143,
        VersionHandshake = 144,
        SynOphenFlags = 145,
        NodeQuery = 146,
        DataPredicate = 147,
        SirverionCarrot = 148,
        RosePredicate = 149,
        TestPredicate = 150,
        ControlPredicate = 151,
        SearchComposer = 152,
        ApplicationFlags = 153,
        RepeatQueue = 154,
        BadAttatchment = 155,
        ForcedPredicate = 156,
        ScreenPredicate = 157,
        AssignQueue = 158,
        ProcedureTask = 159
    }
}
