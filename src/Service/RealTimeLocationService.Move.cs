/*
 * Moves stock from one location to another, material by material. Each row found at the source
 * location triggers two SetCombineLocationAsync calls with that row's quantity: first for the
 * source with false, then for the target with true.
 */
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service
{
    public partial class RealTimeLocationService
    {
        /// <summary>
        /// 移动仓位：把源仓位（Key）上所有物料的库存移到目标仓位（Value）
        /// </summary>
        [NonAction]
        [DisplayName("移动仓位库存")]
        public async Task<bool> MoveByLocationAsync(KeyValuePair<long, long> request, CancellationToken cancellationToken = default)
        {
            // The rows are loaded before the loop, so the writes made inside it do not change the
            // list being walked.
            var items = await _repository.AsQueryable().Where(g => g.LocationId == request.Key).ToListAsync(cancellationToken).ConfigureAwait(false);
            foreach (var item in items)
            {
                await SetCombineLocationAsync(item.MaterialId, "", [new LocationItem { Id = request.Key, Num = item.Num }], false, cancellationToken).ConfigureAwait(false);
                await SetCombineLocationAsync(item.MaterialId, "", [new LocationItem { Id = request.Value, Num = item.Num }], true, cancellationToken).ConfigureAwait(false);
            }
            // Returns true whether or not rows were found.
            return true;
        }
    }
}
