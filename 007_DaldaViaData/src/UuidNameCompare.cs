/*
 * Tests whether a member name is exactly another name followed by "Uuid": "ProjectUuid" matches
 * "Project", but "ProjectXUuid" fails the length check.
 */
namespace DaldaVia.Data
{
    public static class UuidNameCompare
    {
        public static bool EqualsNamePlusUuid(this string leftHand, string name)
        {
            return leftHand != null && name != null && leftHand.StartsWith(name) && leftHand.EndsWith("Uuid")
                && leftHand.Length == (name.Length + 4);
        }
    }
}
