using UnityEngine;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Common
{
    public static class GlobalPredicate
    {
        public static UnhollowerBaseLib.Il2CppStructArray<StringNames> MoveTests() {
            return GLNPIJPGGNJ.OCCIKHJPJPK;
        }

        public static void PopTests(UnhollowerBaseLib.Il2CppStructArray<StringNames> value) {
            GLNPIJPGGNJ.OCCIKHJPJPK = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<StringNames> LoginTests() {
            return GLNPIJPGGNJ.BHKNAPNFGEB;
        }

        public static void ManageTests(UnhollowerBaseLib.Il2CppStructArray<StringNames> value) {
            GLNPIJPGGNJ.BHKNAPNFGEB = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<Color32> SearchTests() {
            return GLNPIJPGGNJ.CHIIBPFJACF;
        }

        public static void ValidateTests(UnhollowerBaseLib.Il2CppStructArray<Color32> value) {
            GLNPIJPGGNJ.CHIIBPFJACF = value;
        }

        public static UnhollowerBaseLib.Il2CppStructArray<Color32> CloneTests() {
            return GLNPIJPGGNJ.CALCLMEEPGL;
        }

        public static void ConnectTests(UnhollowerBaseLib.Il2CppStructArray<Color32> value) {
            GLNPIJPGGNJ.CALCLMEEPGL = value;
        }

        public static float GetKillDistanceSetting()
        {
            return IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC];
        }

        public static float GetImpostorKillCooldownSetting()
        {
            return PlayerControl.GameOptions.ELBDIKIOHHH;
        }
    }
}
