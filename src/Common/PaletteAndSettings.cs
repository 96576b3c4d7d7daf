/*
 * Gives the rest of the mod named accessors for shared game data. Paired getters and setters read
 * or replace the color-name, short-color-name, shadow-color and body-color arrays stored as static
 * fields on GLNPIJPGGNJ, and two getters read kill settings from the live game options. Each
 * setter swaps the whole array reference rather than editing entries.
 */
using UnityEngine;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Common
{
    public static class PaletteAndSettings
    {
        public static UnhollowerBaseLib.Il2CppStructArray<StringNames> GetColorNames() {
            return GLNPIJPGGNJ.OCCIKHJPJPK;
        }

        public static void SetColorNames(UnhollowerBaseLib.Il2CppStructArray<StringNames> value) {
            GLNPIJPGGNJ.OCCIKHJPJPK = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<StringNames> GetShortColorNames() {
            return GLNPIJPGGNJ.BHKNAPNFGEB;
        }

        public static void SetShortColorNames(UnhollowerBaseLib.Il2CppStructArray<StringNames> value) {
            GLNPIJPGGNJ.BHKNAPNFGEB = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<Color32> GetShadowColors() {
            return GLNPIJPGGNJ.CHIIBPFJACF;
        }

        public static void SetShadowColors(UnhollowerBaseLib.Il2CppStructArray<Color32> value) {
            GLNPIJPGGNJ.CHIIBPFJACF = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<Color32> GetBodyColors() {
            return GLNPIJPGGNJ.CALCLMEEPGL;
        }

        public static void SetBodyColors(UnhollowerBaseLib.Il2CppStructArray<Color32> value) {
            GLNPIJPGGNJ.CALCLMEEPGL = value;
        }

        public static float GetKillDistanceSetting()
        {
            // The kill distance option is an index, not a distance: the returned float is the
            // FECFGOOCIJL table entry at that index, so an option value outside the table's range
            // throws.
            return IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC];
        }

        public static float GetImpostorKillCooldownSetting()
        {
            // The cooldown is read straight from the options object with no table lookup, so
            // whatever value the options currently hold is returned unchanged.
            return PlayerControl.GameOptions.ELBDIKIOHHH;
        }
    }
}
