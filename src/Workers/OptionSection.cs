/*
 * Numbers the option sections upward from 4000, so Summary is 4001 and Operative is 4014.
 */
namespace TownOfImpostors.Workers {
    public enum OptionSection {
        Settings = 4000,
        Summary,
        Modifiers,
        General,
        Sheriff,
        Doctor,
        Jester,
        Agent,
        Impostor,
        Detective,
        Plumber,
        Arsonist,
        Informant,
        Trickster,
        Operative
    }
}
