using System;
using UnityEngine;

namespace TownOfImpostors.Common
{
    /// <summary>
    /// Holds the consoles found in the scene and their buttons. Each field stays null until
    /// TryGetConsolesAndButtons finds a match, and Reset sets it back to null.
    /// </summary>
    public static class PredicatePredicate
    {
        public static SystemConsole taskPredicate;
        public static SystemConsole m_IssuerPredicate;
        public static SystemConsole singletonPredicate;
        public static MapConsole _DefinitionPredicate;

        public static PassiveButton _PropertyPredicate;
        public static PassiveButton m_SchemaPredicate;
        public static PassiveButton m_AttributePredicate;
        public static PassiveButton _RegPredicate;

        /// <summary>
        /// A later matching SystemConsole overwrites an earlier one, so the last match of each kind
        /// is kept. The map console loop keeps the first match instead.
        /// </summary>
        public static void TryGetConsolesAndButtons()
        {
            //getting all needed console instances
            var allConsoles = UnityEngine.Object.FindObjectsOfType<SystemConsole>();
            for (int i = 0; i < allConsoles.Length; i++)
            {
                //getting cameras
                if (allConsoles[i].useIcon == ImageNames.SecurityCameraIcon || (i == 2 && allConsoles[i].useIcon == ImageNames.UseButton && PlayerControl.GameOptions.MapId == 4))
                {
                    taskPredicate = allConsoles[i];
                    // GetComponent returns null if there is no PassiveButton, and the console is
                    // stored either way.
                    _PropertyPredicate = allConsoles[i].gameObject.GetComponent<PassiveButton>();

                }//get door logs
                else if (allConsoles[i].useIcon == ImageNames.DoorLogsIcon)
                {
                    m_IssuerPredicate = allConsoles[i];
                    m_SchemaPredicate = allConsoles[i].gameObject.GetComponent<PassiveButton>();
                }
                else if (allConsoles[i].useIcon == ImageNames.VitalsIcon  || (i == 1 && allConsoles[i].useIcon == ImageNames.UseButton && PlayerControl.GameOptions.MapId == 4))
                {
                    singletonPredicate = allConsoles[i];
                    m_AttributePredicate = allConsoles[i].gameObject.GetComponent<PassiveButton>();
                }
            }


            //get admin table
            var adminMapConsoles = UnityEngine.Object.FindObjectsOfType<MapConsole>();

            for (int i = 0; i < adminMapConsoles.Length; i++)
            {
                if (adminMapConsoles[i].useIcon == ImageNames.AllMapIcon || adminMapConsoles[i].useIcon == ImageNames.AdminMapIcon || adminMapConsoles[i].useIcon == ImageNames.SabotageMapIcon || adminMapConsoles[i].useIcon == ImageNames.TasksIcon)
                {
                    _DefinitionPredicate = adminMapConsoles[i];
                    _RegPredicate = adminMapConsoles[i].gameObject.GetComponent<PassiveButton>();
                    // Stops at the first map console with any of the four icons.
                    break;
                }
            }

            // A missing console is only logged. Its fields stay null, so callers must check them.
            if (taskPredicate == null)
            {
                TownOfImpostors.Workers.ProccesorPredicate.m_ListenerPredicate.LogMessage("Could not find a CameraConsole");
            }

            if (m_IssuerPredicate == null)
            {
                TownOfImpostors.Workers.ProccesorPredicate.m_ListenerPredicate.LogMessage("Could not find a DoorLogsConsole");
            }

            if (singletonPredicate == null)
            {
                TownOfImpostors.Workers.ProccesorPredicate.m_ListenerPredicate.LogMessage("Could not find a VitalsConsole");
            }

            if (_DefinitionPredicate == null)
            {
                TownOfImpostors.Workers.ProccesorPredicate.m_ListenerPredicate.LogMessage("Could not find a AdminMapConsole");
            }
        }

        /// <summary>
        /// Clears references from the last scene so stale consoles are never reused.
        /// </summary>
        public static void Reset()
        {
            taskPredicate = null;
            m_IssuerPredicate = null;
            singletonPredicate = null;
            _DefinitionPredicate = null;

            _PropertyPredicate = null;
            m_SchemaPredicate = null;
            m_AttributePredicate = null;
            _RegPredicate = null;
        }
    }
}
