/*
 * Holds the ChangedPlayerRelation suffix string.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class FractionsKeysContainer
    {
        public const string ChangedPlayerRelationSuffix = "ChangedPlayerRelation";
    }
}
