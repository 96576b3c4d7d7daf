// Stand-in for the game's own types: its enums.
public enum StringNames
{
    NoExileSkip = 190,
    NoExileTie = 191,
    GameKillCooldown = 200,
    GameKillDistance = 201,
    ExileTextPN = 300,
    ExileTextSN = 301,
    ImpostorsRemainP = 302,
    ImpostorsRemainS = 303
}

/// <summary>How a round ended.</summary>
public enum JBJHCLOILBF
{
    HumansByVote,
    ImpostorByVote,
    ImpostorByKill,
    ImpostorDisconnect,
    HumansDisconnect
}

/// <summary>Why a player died, also used for the end screen's state.</summary>
public enum KAPJFCMEBJE
{
    None,
    Shown,
    Exile,
    Kill
}
