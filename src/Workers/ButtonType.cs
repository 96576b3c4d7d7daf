/*
 * Lists the twenty button kinds. CreateCustomButton switches on each value to build the matching
 * class, and the drag, drop, decoy, destroy-decoy and swap kinds are each built more than once,
 * for different roles.
 */
namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Which button class CustomButtonManager.CreateCustomButton builds.
    /// </summary>
    public enum ButtonType
    {
        BUTTON_TYPE_DRAG_BODY,
        BUTTON_TYPE_DROP_BODY,
        BUTTON_TYPE_REVIVE,
        BUTTON_TYPE_DISGUISE,
        BUTTON_TYPE_UNDISGUISE,
        BUTTON_TYPE_DNA_SAMPLE,
        BUTTON_TYPE_DISPOSE_BODY,
        BUTTON_TYPE_ADMIN_MAP,
        BUTTON_TYPE_CAMERAS,
        BUTTON_TYPE_DOOR_LOG,
        BUTTON_TYPE_VITALS,
        BUTTON_TYPE_DOUSE,
        BUTTON_TYPE_IGNITE,
        BUTTON_TYPE_DECOY,
        BUTTON_TYPE_DESTROY_DECOY,
        BUTTON_TYPE_SWAP_DECOY,
        BUTTON_TYPE_TRACKER,
        BUTTON_TYPE_SCANNER,
        BUTTON_TYPE_BLOODY_PRINTS_ON,
        BUTTON_TYPE_BLOODY_PRINTS_OFF
    }
}
