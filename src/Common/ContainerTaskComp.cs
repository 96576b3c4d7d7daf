namespace TownOfImpostors.Common
{
    /// <summary>
    /// Button group. TASK_COMP_TYPE_ONE is zero and stays out of the group layout.
    /// </summary>
    public enum ContainerTaskComp
    {
        TASK_COMP_TYPE_ONE,
        TASK_COMP_TYPE_TWO,
        TASK_COMP_TYPE_THREE,
        TASK_COMP_TYPE_FOUR,
        TASK_COMP_TYPE_FIVE,
        TASK_COMP_TYPE_SIX,
        TASK_COMP_TYPE_SEVEN,
        TASK_COMP_TYPE_IMPOSTOR
    }
}
