/*
 * Setup has an empty body, so calling it has no effect.
 */
namespace TownOfImpostors.Queues
{
    public static class Repository
    {
        public static void Setup()
        {
        }
    }
}
