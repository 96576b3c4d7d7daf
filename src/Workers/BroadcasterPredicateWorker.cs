using System;

namespace TownOfImpostors.Workers {
    /// <summary>
    /// Both fields are null until assigned, so invoking one unset throws.
    /// </summary>
    public static class BroadcasterPredicateWorker {
        public static Action m_Ref;
        public static Action _System;
    }
}
