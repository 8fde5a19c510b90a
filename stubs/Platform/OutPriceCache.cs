// Stand-in for the out-price cache, a platform cache of other products that can't be had here (CacheChemistry).
namespace RenneVik
{
    /// <summary>
    /// The out-price cache (a platform cache of other products): per material the last consumption material (id, name)
    /// used to price an outbound. Stand-in: keeps what is put in through SetOutPrice and answers from it.
    /// </summary>
    public static class CacheChemistry
    {
        private static readonly ConcurrentDictionary<long, ValueText<long, string>> OutPrices = new();

        /// <summary>Puts in the last consumption material of a material.</summary>
        public static void SetOutPrice(long materialId, long consumptionMaterialId, string consumptionMaterialName) =>
            OutPrices[materialId] = new ValueText<long, string>(consumptionMaterialId, consumptionMaterialName);

        /// <summary>The cached entries of the given materials (materials without one are left out); null when none is cached.</summary>
        public static Task<Dictionary<long, ValueText<long, string>>?> TryGetOutPriceCache(IEnumerable<long> materialIds)
        {
            var found = (materialIds ?? []).Distinct().Where(OutPrices.ContainsKey).ToDictionary(id => id, id => OutPrices[id]);
            return Task.FromResult(found.Count == 0 ? null : found);
        }
    }
}
