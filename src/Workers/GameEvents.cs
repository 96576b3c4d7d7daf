/*
 * Two public static Action fields, one each for game start and game end, null until assigned.
 */
using System;

namespace TownOfImpostors.Workers {
    public static class GameEvents {
        public static Action OnGameStart;
        public static Action OnGameEnd;
    }
}
