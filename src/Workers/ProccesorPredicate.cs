namespace TownOfImpostors.Workers
{
    class ProccesorPredicate
    {
        /// <summary>
        /// Shared BepInEx log source. It must be assigned before any caller logs through it.
        /// </summary>
        public static BepInEx.Logging.ManualLogSource m_ListenerPredicate;
    }
}
