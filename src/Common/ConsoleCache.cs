/*
 * Finds the scene's camera, door-log, vitals and admin-map consoles, along with the PassiveButton
 * on each console's game object, and keeps them in static fields so other code can reach them
 * without searching the scene again. TryGetConsolesAndButtons fills the fields from a scene search
 * and logs each console it could not find, and Reset sets all eight fields back to null. The
 * search only assigns a field when it finds a match and never clears a field first. Reset must
 * therefore run before a new search, or a console missing from the new scene keeps the value found
 * in the previous one.
 */
using System;
using UnityEngine;

namespace TownOfImpostors.Common
{
    public static class ConsoleCache
    {
        /// <summary>
        /// Each console field is null until a search finds a match, and it is paired with the
        /// PassiveButton taken from that same console's game object.
        /// </summary>
        public static SystemConsole CameraConsole;
        public static SystemConsole DoorLogsConsole;
        public static SystemConsole VitalsConsole;
        public static MapConsole AdminMapConsole;

        public static PassiveButton CameraPassiveButton;
        public static PassiveButton DoorLogsPassiveButton;
        public static PassiveButton VitalsPassiveButton;
        public static PassiveButton AdminMapPassiveButton;

        /// <summary>
        /// Sorts every SystemConsole by its useIcon. A later match overwrites an earlier one, so if
        /// several consoles show the same icon, the last one in the array is kept. When MapId is 4,
        /// the consoles at array index 2 and index 1 that show the plain use icon are also taken as
        /// camera and vitals, so this fallback depends on the order FindObjectsOfType returns.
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
                    CameraConsole = allConsoles[i];
                    CameraPassiveButton = allConsoles[i].gameObject.GetComponent<PassiveButton>();

                }//get door logs
                else if (allConsoles[i].useIcon == ImageNames.DoorLogsIcon)
                {
                    DoorLogsConsole = allConsoles[i];
                    DoorLogsPassiveButton = allConsoles[i].gameObject.GetComponent<PassiveButton>();
                }
                else if (allConsoles[i].useIcon == ImageNames.VitalsIcon  || (i == 1 && allConsoles[i].useIcon == ImageNames.UseButton && PlayerControl.GameOptions.MapId == 4))
                {
                    VitalsConsole = allConsoles[i];
                    VitalsPassiveButton = allConsoles[i].gameObject.GetComponent<PassiveButton>();
                }
            }


            //get admin table
            var adminMapConsoles = UnityEngine.Object.FindObjectsOfType<MapConsole>();

            // Unlike the loop above, this loop stops at the first MapConsole showing any of the
            // four map or task icons, so the earliest match in the array is kept.
            for (int i = 0; i < adminMapConsoles.Length; i++)
            {
                if (adminMapConsoles[i].useIcon == ImageNames.AllMapIcon || adminMapConsoles[i].useIcon == ImageNames.AdminMapIcon || adminMapConsoles[i].useIcon == ImageNames.SabotageMapIcon || adminMapConsoles[i].useIcon == ImageNames.TasksIcon)
                {
                    AdminMapConsole = adminMapConsoles[i];
                    AdminMapPassiveButton = adminMapConsoles[i].gameObject.GetComponent<PassiveButton>();
                    break;
                }
            }

            // A missing console is only logged and its fields stay null, so callers must check
            // them before use.
            if (CameraConsole == null)
            {
                TownOfImpostors.Workers.PluginLog.Log.LogMessage("Could not find a CameraConsole");
            }

            if (DoorLogsConsole == null)
            {
                TownOfImpostors.Workers.PluginLog.Log.LogMessage("Could not find a DoorLogsConsole");
            }

            if (VitalsConsole == null)
            {
                TownOfImpostors.Workers.PluginLog.Log.LogMessage("Could not find a VitalsConsole");
            }

            if (AdminMapConsole == null)
            {
                TownOfImpostors.Workers.PluginLog.Log.LogMessage("Could not find a AdminMapConsole");
            }
        }

        public static void Reset()
        {
            CameraConsole = null;
            DoorLogsConsole = null;
            VitalsConsole = null;
            AdminMapConsole = null;

            CameraPassiveButton = null;
            DoorLogsPassiveButton = null;
            VitalsPassiveButton = null;
            AdminMapPassiveButton = null;
        }
    }
}
