/*
 * Handles held and finished inbound records: it soft-deletes held records, moves held records into
 * stock and publishes a warehouse-changed message, pages or exports to .xls the inbound value
 * details, counts prints, and lists a batch's acceptance rows. Private helpers support a
 * waiting-batch list. A source filter splits PlatformOrder from the other sources. Open
 * purchase-order rows can be UNION ALL-ed onto the batch query, and the combined query is paged by
 * creation time. Each page row then gets its details, recommended locations and a preview check-in
 * record. The order of those list steps is filter, merge, page, then load details.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NStandard;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using RenneVik;
using RenneVik.Attributes;
using RenneVik.Authentification.Abstraction;
using RenneVik.CAP.Abstraction;
using RenneVik.CBP.Abstraction;
using RenneVik.Constanst;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.HardCost.Abstraction;
using RenneVik.Human.Response;
using RenneVik.Labor.Abstraction;
using RenneVik.Message.Abstraction;
using RenneVik.PrintEntity;
using RenneVik.Project.Abstraction;
using RenneVik.Report.Request;
using RenneVik.Report.Response;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Filter;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.Utils;
using RenneVik.Authentification.Abstraction.Session;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 入库记录服务类
    /// </summary>
    public partial class InRecordService : RenneVik.BaseService, IInRecordService
    {
        /// <summary>
        /// 入库暂存状态列表删除
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("入库暂存状态列表删除")]
        [ApiDescriptionSettings(Name = "DeleteInRecordHold")]
        [HttpGet]
        [UnitOfWork]
        public async Task<bool> DeleteInRecordHoldAsync([FromQuery] long id, CancellationToken cancellationToken = default)
        {
            // A missing session or user id falls back to 0, which the next check rejects with
            // D2040 before any database access.
            long CurrentUserId = User?.UserId ?? 0;
            if (CurrentUserId <= 0)
            {
                throw Oops.Oh(ErrorCode.D2040);
            }
            var strUserId = CurrentUserId.ToString();

            // Existence is checked by id alone, whatever the delete flag or creator, so an unknown
            // id fails with D2050 while an already deleted one passes on.
            if (!await _repository.IsAnyAsync(it => it.Id == id, cancellationToken).ConfigureAwait(false))
            {
                throw Oops.Oh(ErrorCode.D2050);
            }
            // When the row is already soft-deleted and was created by the current user, the call
            // returns true with no write; in every other case the update below runs.
            if (await _repository.IsAnyAsync(it => it.Id == id && it.CreateUserId == strUserId && it.IsDelete == 1, cancellationToken).ConfigureAwait(false))
            {
                return true;
            }
            // Soft delete: IsDelete is set to 1 and the row is kept; the result is whether the
            // update changed a row.
            return await _repository.AsUpdateable().SetColumns(it => it.IsDelete == 1).Where(it => it.Id == id).ExecuteCommandHasChangeAsync(cancellationToken);
        }

        /// <summary>
        /// 入库进库(暂存状态变更为已入库)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("入库进库(暂存状态变更为已入库)")]
        [ApiDescriptionSettings(Name = "AddInRecordIn")]
        [HttpPost]
        [UnitOfWork]
        public async Task<string> AddInRecordInAsync(AddInRecordInRequest request, CancellationToken cancellationToken = default)
        {
            // Only requested ids still flagged HoldFlag are switched to IsHold 0 with the
            // request's InDate; ExecuteReturnEntityAsync hands back the updated entities, so ids
            // in any other hold state get no stock or apply-list change below.
            var inRecords = await _repository.ChangeRepository<SqlSugarRepository<InRecord>>()
                .AsUpdateable()
                .SetColumns(it => it.IsHold == 0)
                .SetColumns(it => it.InDate == request.InDate)
                .Where(it => it.IsHold == InHoldState.HoldFlag && request.InRecordIds.Contains(it.Id))
                .ExecuteReturnEntityAsync(cancellationToken).ConfigureAwait(false);
            // The batch number comes from the first updated record, so it is null when nothing
            // matched, and records from several batches still report only the first one.
            string batchNo = inRecords.FirstOrDefault()?.BatchNo;
            foreach (var inRecord in inRecords)
            {
                // Each record adds its own Num to stock and then marks its apply-list rows as
                // already in, one record at a time within the same unit of work.
                await AddStockAsync(inRecord, inRecord.Num, cancellationToken).ConfigureAwait(false);
                await UpdateApplyList2AlreadyInByInRecordIdAsync(inRecord, cancellationToken).ConfigureAwait(false);
            }

            //发送通知，刷新入库价值报表
            var mqPro = _provider.GetRequiredService<IMQProducer>();
            // The message carries every requested id, including any the update skipped, so
            // consumers refreshing the inbound value report receive the full request.
            mqPro.Publish(CapChannelConsts.WarehouseChanged, new WarehouseCapChangedMsg() { InRecordIds = request.InRecordIds }, null);

            return batchNo;
        }

        /// <summary>
        /// 获取入库价值明细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取入库价值明细")]
        [ApiDescriptionSettings(Name = "DetailItems")]
        [HttpPost]
        [NonAction]
        public async Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Inner joins to project, material, supplier and material type drop records lacking
            // any of them. Rows count when IsHold is 0, or IsHold is 2 and the project has IsPlan
            // 1. The inclusive date range applies only when both ends are given. Both unit price
            // fields take SettlementPrice for process-subcontracting sources and PriceNoTax
            // otherwise, and both totals take TotalMoney; for example a subcontracted row with
            // SettlementPrice 12 and PriceNoTax 10 shows 12 in both price fields.
            return await _repository.ChangeRepository<SqlSugarRepository<InRecord>>()
                .AsQueryable()
                .InnerJoin<Project.DataEntity.Project>((i, p) => i.ProjectId == p.Id)
                .InnerJoin<MaterialNameList>((i, p, m) => m.Id == i.MaterialNameListId)
                .InnerJoin<Supplier>((i, p, m, s) => s.Id == i.SupplierId)
                .InnerJoin<MaterialType>((i, p, m, s, t) => t.Id == m.MaterialTypeId)
                .Where((i, p) => i.IsHold == 0 || (i.IsHold == 2 && p.IsPlan == 1))
                .WhereIF(request.StartInDate.HasValue && request.EndInDate.HasValue, (i) => i.InDate >= request.StartInDate && i.InDate <= request.EndInDate)
                .WhereIF(request.ProjectId.HasValue, (i) => i.ProjectId == request.ProjectId)
                .WhereIF(request.DeptId.HasValue, (i, p) => p.DeptId == request.DeptId)
                .WhereIF(request.OrganizationId.HasValue, (i, p) => p.OrganizationId == request.OrganizationId)
                .WhereIF(request.InSources?.Count > 0, (i) => request.InSources.Contains((GoodsSource)i.InSource))
                .OrderByDescending((i) => i.InDate)
            .Select((i, p, m, s, t) => new InventoryValueDetailResponse()
            {
                No = i.No,
                InSource = i.InSource,
                Supplier = s.Name,
                MCode = m.Code,
                MSize = m.MSize,
                MName = m.Name,
                Num = i.Num,
                UnitName = m.UnitName,
                PriceNoTax = SqlFunc.IIF((int?)i.InSource == (int)GoodsSource.ProcessSubcontracting, i.SettlementPrice, i.PriceNoTax),
                PriceNoTaxTotal = i.TotalMoney,
                PriceTax = SqlFunc.IIF((int?)i.InSource == (int)GoodsSource.ProcessSubcontracting, i.SettlementPrice, i.PriceNoTax),
                PriceTaxTotal = i.TotalMoney,
                InDate = i.InDate,
                TypeName = t.Name,
                TaxRate = i.InTaxRate,
            }).ToPagedListAsync(request.Page, request.Size, cancellationToken);
        }

        /// <summary>
        /// 获取入库价值明细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取入库价值明细")]
        [ApiDescriptionSettings(Name = "ExportDetailItems")]
        [HttpPost]
        [NonAction]
        public async Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Same query and projection as the paged detail list, but every matching row is read
            // at once with no paging, so a wide range loads fully into memory.
            var items = await _repository.ChangeRepository<SqlSugarRepository<InRecord>>()
                .AsQueryable()
                .InnerJoin<Project.DataEntity.Project>((i, p) => i.ProjectId == p.Id)
                .InnerJoin<MaterialNameList>((i, p, m) => m.Id == i.MaterialNameListId)
                .InnerJoin<Supplier>((i, p, m, s) => s.Id == i.SupplierId)
                .InnerJoin<MaterialType>((i, p, m, s, t) => t.Id == m.MaterialTypeId)
                .Where((i, p) => i.IsHold == 0 || (i.IsHold == 2 && p.IsPlan == 1))
                .WhereIF(request.StartInDate.HasValue && request.EndInDate.HasValue, (i) => i.InDate >= request.StartInDate && i.InDate <= request.EndInDate)
                .WhereIF(request.ProjectId.HasValue, (i) => i.ProjectId == request.ProjectId)
                .WhereIF(request.DeptId.HasValue, (i, p) => p.DeptId == request.DeptId)
                .WhereIF(request.OrganizationId.HasValue, (i, p) => p.OrganizationId == request.OrganizationId)
                .WhereIF(request.InSources?.Count > 0, (i) => request.InSources.Contains((GoodsSource)i.InSource))
                .OrderByDescending((i) => i.InDate)
            .Select((i, p, m, s, t) => new InventoryValueDetailResponse()
            {
                No = i.No,
                InSource = i.InSource,
                Supplier = s.Name,
                MCode = m.Code,
                MSize = m.MSize,
                MName = m.Name,
                Num = i.Num,
                UnitName = m.UnitName,
                PriceNoTax = SqlFunc.IIF((int?)i.InSource == (int)GoodsSource.ProcessSubcontracting, i.SettlementPrice, i.PriceNoTax),
                PriceNoTaxTotal = i.TotalMoney,
                PriceTax = SqlFunc.IIF((int?)i.InSource == (int)GoodsSource.ProcessSubcontracting, i.SettlementPrice, i.PriceNoTax),
                PriceTaxTotal = i.TotalMoney,
                InDate = i.InDate,
                TypeName = t.Name,
                TaxRate = i.InTaxRate,
            }).ToListAsync(cancellationToken).ConfigureAwait(false);

            // Column headers are the sheet's visible titles; the row loop below addresses cells by
            // these exact strings, so a renamed header must be renamed in both places.
            var tbl = new DataTable();
            tbl.Columns.Add("入场单号", Type.GetType("System.String"));
            tbl.Columns.Add("来源", Type.GetType("System.String"));
            tbl.Columns.Add("供应商", Type.GetType("System.String"));
            tbl.Columns.Add("材料编码", Type.GetType("System.String"));
            tbl.Columns.Add("材料名称", Type.GetType("System.String"));
            tbl.Columns.Add("规格型号", Type.GetType("System.String"));
            tbl.Columns.Add("数量", Type.GetType("System.Decimal"));
            tbl.Columns.Add("单位", Type.GetType("System.String"));
            tbl.Columns.Add("结算价(原币)含税", Type.GetType("System.Decimal"));
            tbl.Columns.Add("结算价(原币)含税金额", Type.GetType("System.Decimal"));
            tbl.Columns.Add("单价不含税(原币)", Type.GetType("System.Decimal"));
            tbl.Columns.Add("不含税金额(原币)", Type.GetType("System.Decimal"));
            tbl.Columns.Add("入场日期", Type.GetType("System.DateOnly"));
            tbl.Columns.Add("材料类型", Type.GetType("System.String"));
            tbl.Columns.Add("采购税率", Type.GetType("System.Decimal"));

            foreach (var item in items)
            {
                DataRow row = tbl.NewRow();
                row["入场单号"] = item.No;
                // The source cell takes InSourceText, the display form, rather than the raw
                // InSource value returned by the paged list.
                row["来源"] = item.InSourceText;
                row["供应商"] = item.Supplier;
                row["材料编码"] = item.MCode;
                row["材料名称"] = item.MName;
                row["规格型号"] = item.MSize;
                row["数量"] = item.Num;
                row["单位"] = item.UnitName;
                // The tax-inclusive settlement pair and the pre-tax pair are read from
                // PriceTax/PriceTaxTotal and PriceNoTax/PriceNoTaxTotal, which the query fills
                // from the same expressions.
                row["结算价(原币)含税"] = item.PriceTax;
                row["结算价(原币)含税金额"] = item.PriceTaxTotal;
                row["单价不含税(原币)"] = item.PriceNoTax;
                row["不含税金额(原币)"] = item.PriceNoTaxTotal;
                row["入场日期"] = item.InDate;
                row["材料类型"] = item.TypeName;
                row["采购税率"] = item.TaxRate;

                tbl.Rows.Add(row);
            }

            //导出的文件名以类型(xls、xlsx或csv)结尾
            string currentTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // Each export gets its own folder under the export path named by the current second,
            // created if absent.
            string newDirPath = Path.Combine(RenneVikConsts.ExportPath, currentTime);
            if (!Directory.Exists(newDirPath))
            {
                Directory.CreateDirectory(newDirPath);
            }

            // The file name reads DateTime.Now again, so near a second boundary its stamp can
            // differ from the folder name by one second.
            string fileName = $"入库价值报表{DateTime.Now.ToString("yyyyMMddHHmmss")}.xls";

            //取到表格数据后，往Excel中导入表格数据的内容
            var res = await Utils.OfficeHelper.CreateXLS(tbl, $@"{newDirPath}/{fileName}", cancellationToken).ConfigureAwait(false);

            // The stream is opened on the path CreateXLS returns and handed to FileStreamResult,
            // which owns it from here and disposes it after the response is written.
            var stream = new FileStream(res, FileMode.Open);
            FileInfo info = new FileInfo(res);

            // Download name and modified time come from the created file; range processing lets
            // clients request partial content.
            return new FileStreamResult(stream, "application/vnd.ms-excel") { FileDownloadName = info.Name, LastModified = info.CreationTime, EnableRangeProcessing = true };
        }


        /// <summary>
        /// 更新打印次数
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("更新打印次数")]
        [ApiDescriptionSettings(Name = "updatePrintTimes")]
        [HttpPost]
        public async Task<bool> UpdatePrintTimesAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default)
        {
            // An absent or empty id list, or any id of zero or less, is rejected with D2001 before
            // the update.
            if (!ids.HasVal() || ids.Any(g => g <= 0)) { throw Oops.Oh(ErrorCode.D2001); }

            // PrintTimes is incremented by one in SQL for each matching row; a duplicate id still
            // bumps its row once because matching uses Contains. Returns true when at least one
            // row changed, so a list of unknown ids alone gives false.
            return await _repository.AsUpdateable()
                .SetColumns(it => it.PrintTimes == it.PrintTimes + 1)
            .Where(it => ids.Contains(it.Id))
            .ExecuteCommandAsync(cancellationToken)
            .ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 获取材料验收单
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取材料验收单")]
        [ApiDescriptionSettings(Name = "getInRecordSucceed")]
        [HttpGet]
        public async Task<IEnumerable<InRecordSucceedVoResponse>> GetInRecordSucceed(string batchNo, CancellationToken cancellationToken = default)
        {
            // An empty batch number is rejected with D2001; a non-empty one is trimmed before
            // comparison, so surrounding spaces in the query string do not matter.
            if (batchNo.IsEmpty()) { throw Oops.Oh(ErrorCode.D2001); }

            // All records of the batch, newest first, joined to material and type; records whose
            // material or type row is missing are left out, and no hold or delete flag is filtered
            // here.
            return await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((i, m) => m.Id == i.MaterialNameListId)
                .InnerJoin<MaterialType>((i, m, t) => t.Id == m.MaterialTypeId)
                .Where((i) => i.BatchNo == batchNo.Trim())
                .OrderByDescending((i) => i.CreateTime)
                .Select<InRecordSucceedVoResponse>((i, m, t) => new InRecordSucceedVoResponse()
                {
                    Id = i.Id,
                    MCode = m.Code,
                    MName = m.Name,
                    MSize = m.MSize,
                    UnitName = m.UnitName,
                    Num = i.Num,
                    MTypeName = t.Name,
                    CreateTime = i.CreateTime,
                    InDate = i.InDate,
                    No = i.No,
                    PlateNo = i.PlateNo
                })
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Fills LocationShowTxt for items that have location entries by asking the location
        /// service for descriptions, passing each item's Id as Value so results can be matched
        /// back.
        /// </summary>
        private async Task FullLocationShowTxtAsync(List<InRecordVoResponse> items, CancellationToken cancellationToken = default)
        {
            var locationDescs = await _provider.GetRequiredService<ILocationService>()
                .GetLocationDescAsync((
                from g in items
                where g.LocationItems.HasVal()
                select new ValueText<long, List<LocationItem>>()
                {
                    Value = g.Id,
                    Text = g.LocationItems
                }).ToList(),
                cancellationToken);

            // With no descriptions returned, no item is touched and each LocationShowTxt stays as
            // it was.
            if (!locationDescs.HasVal()) { return; }

            // Pairs each description that has text with every item of the same Id, so duplicate
            // Ids in the list all receive the same text.
            foreach (var (result, item) in (
                        from result in locationDescs
                        where result.Text.HasVal()
                        from item in items.Where(g => g.Id == result.Value)
                        select (result, item)))
            {
                var resultText = result.Text;
                // Entries are joined with ';'; an entry named "unknown" shows its Id in
                // parentheses, any other shows its Num. For example entries Shelf A with Num 5 and
                // unknown with Id 9 give "Shelf A(5);unknown(9)".
                item.LocationShowTxt = string.Join(";", resultText.Select(s => "unknown".Equals(s.Name) ? $"{s.Name}({s.Id})" : $"{s.Name}({s.Num})"));
            }
        }

        /// <summary>
        /// Requested sources split into batch sources and a flag for PlatformOrder, whose rows come
        /// from the purchase-order table instead.
        /// </summary>
        private record SourceFilter
        {
            public List<GoodsSource> Sources { get; init; } = new();
            public bool ContainsOrder { get; init; }
            /// <summary>
            /// When only PlatformOrder was requested, Sources is empty and FirstSource holds the
            /// enum's default value.
            /// </summary>
            public GoodsSource FirstSource { get; init; }
        }

        /// <summary>
        /// Source selection from SourceFilter plus the optional check-in status and trimmed batch
        /// number of a list request.
        /// </summary>
        private record ListFilter
        {
            public List<GoodsSource> Sources { get; init; } = new();
            public bool ContainsOrder { get; init; }
            public GoodsSource FirstSource { get; init; }
            /// <summary>
            /// HasStatus mirrors whether CheckInStatus has a value; MergeOrderListQueryAsync reads
            /// both to decide on order rows.
            /// </summary>
            public bool HasStatus { get; init; }
            public CheckInStatus? CheckInStatus { get; init; }
            public string BatchNo { get; init; }
        }

        private SourceFilter BuildSourceFilter(WaitingInBatchStatsRequest request)
        {
            // Merges the single InSource and the InSourceList; with neither given, an empty filter
            // with ContainsOrder false is returned.
            var sources = new List<GoodsSource>();
            if (request.InSource.HasValue)
            {
                sources.Add(request.InSource.Value);
            }
            if (request.InSourceList?.Any() == true)
            {
                sources.AddRange(request.InSourceList);
            }
            if (!sources.Any())
            {
                return new SourceFilter { Sources = sources };
            }
            // PlatformOrder is pulled out into ContainsOrder and the rest deduplicated in
            // first-seen order. For example InSource PlatformOrder with list [X, X] gives Sources
            // [X], ContainsOrder true and FirstSource X.
            var containsOrder = sources.Contains(GoodsSource.PlatformOrder);
            var batchSources = sources.Where(it => it != GoodsSource.PlatformOrder).Distinct().ToList();

            return new SourceFilter
            {
                Sources = batchSources,
                ContainsOrder = containsOrder,
                FirstSource = batchSources.FirstOrDefault()
            };
        }

        private ListFilter BuildListFilter(WaitingInBatchRequest request)
        {
            // Reuses the stats source logic by copying the two source fields into a stats request.
            var sourceFilter = BuildSourceFilter(new WaitingInBatchStatsRequest
            {
                InSource = request.InSource,
                InSourceList = request.InSourceList
            });
            // BatchNo is trimmed here and stays null when the request has none.
            return new ListFilter
            {
                Sources = sourceFilter.Sources,
                ContainsOrder = sourceFilter.ContainsOrder,
                FirstSource = sourceFilter.FirstSource,
                CheckInStatus = request.CheckinState,
                HasStatus = request.CheckinState.HasValue,
                BatchNo = request.BatchNo?.Trim()
            };
        }

        /// <summary>
        /// Copies per-status counts onto the response; statuses other than Finish, Part and Pending
        /// are ignored, a missing status leaves its count at the default, and a repeated key
        /// overwrites the earlier count.
        /// </summary>
        private WaitingInBatchStatsResponse MapToStatsResponse(List<KeyValue<CheckInStatus, int>> groupedStats)
        {
            var response = new WaitingInBatchStatsResponse();
            foreach (var item in groupedStats)
            {
                switch (item.Key)
                {
                    case CheckInStatus.Finish:
                        response.CheckinFinish = item.Value;
                        break;
                    case CheckInStatus.Part:
                        response.CheckinPart = item.Value;
                        break;
                    case CheckInStatus.Pending:
                        response.CheckinPending = item.Value;
                        break;
                }
            }
            return response;
        }

        private async Task<ISugarQueryable<WaitingInBatchItemResponse>> MergeOrderListQueryAsync(
           ISugarQueryable<WaitingInBatchItemResponse> batchQuery,
           ListFilter filter,
           WaitingInBatchRequest request,
           CancellationToken cancellationToken = default)
        {
            // Purchase-order rows are added only when PlatformOrder was requested and the status
            // filter is absent or Pending; for Finish or Part the batch query is returned
            // unchanged.
            var includeOrderSource = filter.ContainsOrder &&
                (!filter.HasStatus || filter.CheckInStatus == CheckInStatus.Pending);
            if (!includeOrderSource)
            {
                return batchQuery;
            }

            // Open purchase orders: status Normal or AuditSucess, not on hold, material and type
            // not deleted, no transferred quantity and not closed to the warehouse, with creator,
            // CreateUserIdAt user and department joined for names. UnInNum treats null quantities
            // as 0, e.g. Num 10, InHoldNum 3, InNum null gives 7; MergeTable wraps the projection
            // so the UnInNum > 0 filter runs on that computed column.
            var orderQuery = _repository.Context
            .Queryable<PurchaseOrder, MaterialNameList, MaterialType, Project.DataEntity.Project, User, User, Dept>((p, m, t, j, user, userat, d) => p.ProjectId == j.Id && user.Id.ToString() == p.CreateUserId && userat.Id.ToString() == p.CreateUserIdAt && d.Id == p.DeptId)
            .Where((p, m, t, j) => ((int)p.Status == (int)DataStatus.Normal || (int)p.Status == (int)DataStatus.AuditSucess))
            .Where((p, m, t, j) => p.IsHold == (int)DataStatus.Normal)
            .Where((p, m) => m.IsDelete == (int)SelectFlag.Normal)
            .Where((p, m, t) => t.IsDelete == (int)SelectFlag.Normal)
            .Where((p, m, t, j) => m.Id == p.MaterialNameListId)
            .Where((p, m, t, j) => t.Id == m.MaterialTypeId)
            .Where((p, m, t, j) => p.TransferNum == 0 && p.State != PurchaseState.CloseWarehouse)
            .Select((p, m, t, j, user, userat, d) => new WaitingInBatchItemResponse()
            {
                No = p.Code,
                PurchaseBatchId = p.Id,
                Materiallistname = m.Name,
                MaterialTypeId = m.MaterialTypeId,
                Materiallisttypeseconde = t.Name,
                Materiallistguige = m.MSize,
                Materiallistunittxt = m.UnitName,
                MaterialTypeName = t.Name,
                UnInNum = (SqlFunc.IsNull(p.Num, 0) - (SqlFunc.IsNull(p.InHoldNum, 0) + SqlFunc.IsNull(p.InNum, 0))),
                MaterialNameListId = p.MaterialNameListId,
                InSource = GoodsSource.PlatformOrder,
                RoleBatchType = RoleBatchType.Normal,
                CreateUserId = p.CreateUserId,
                CreateTime = p.CreateTime,
                SupplierName = m.SupplierName,
                Creatorat = userat.Name,
                UpdaterList = p.UpdaterList,
                UpdateTime = p.UpdateTime,
                CreatorName = user.Name,
                DeptName = d.Name,
            })
            .MergeTable()
            .Where(it => it.UnInNum > 0);

            // With no batch query the order rows stand alone; otherwise both are combined with
            // UNION ALL, which keeps duplicates and relies on both projections having the same
            // shape.
            if (batchQuery == null)
            {
                return orderQuery;
            }
            return _repository.Context.UnionAll(batchQuery, orderQuery);
        }

        private async Task<RenneVik.IPagedList<WaitingInBatchItemResponse>> ExecutePagedQueryAsync(
            ISugarQueryable<WaitingInBatchItemResponse> query,
            WaitingInBatchRequest request,
            CancellationToken cancellationToken = default)
        {
            // A null query yields an empty page rather than an error.
            if (query == null)
            {
                return new PagedList<WaitingInBatchItemResponse>();
            }
            // Ordering is applied here, after any union, so batch and order rows are interleaved
            // by CreateTime before the page is cut.
            return await query
                .OrderByDescending(it => it.CreateTime)
                .ToPagedListAsync(request.Page, request.Size, cancellationToken);
        }

        private async Task LoadBatchDetailsAsync(
            RenneVik.IPagedList<WaitingInBatchItemResponse> pagedResult,
            ListFilter filter,
            CancellationToken cancellationToken)
        {
            // Details are loaded only for the rows of the current page; an empty page returns at
            // once.
            if (pagedResult?.Items == null || !pagedResult.Items.Any())
            {
                return;
            }

            // Ids are split by source because PurchaseBatchId holds a batch id for batch rows and
            // a purchase order id for PlatformOrder rows.
            var batchIds = pagedResult.Items
                .Where(it => it.InSource != GoodsSource.PlatformOrder)
                .Select(it => it.PurchaseBatchId)
                .Distinct()
                .ToArray();

            var orderIds = pagedResult.Items
                .Where(it => it.InSource == GoodsSource.PlatformOrder)
                .Select(it => it.PurchaseBatchId)
                .Distinct()
                .ToArray();

            // Both sets are loaded in turn; the order loader returns an empty list when given no
            // ids.
            var batchDetails = await LoadPurchaseBatchDetailsAsync(batchIds, cancellationToken).ConfigureAwait(false);
            var orderDetails = await LoadPurchaseOrderDetailsAsync(orderIds, cancellationToken).ConfigureAwait(false);
            var allDetails = new List<WaitingInBatchItem>();
            if (batchDetails.HasVal()) allDetails.AddRange(batchDetails);
            if (orderDetails.HasVal()) allDetails.AddRange(orderDetails);

            // Both kinds land in one dictionary keyed by BatchId, so a page row receives every
            // detail whose BatchId equals its PurchaseBatchId, whatever its source.
            var detailsByBatchId = allDetails.GroupBy(it => it.BatchId).ToDictionary(g => g.Key, g => g.AsEnumerable().ToList());
            // Recommended locations are fetched once for all detail materials and come back null
            // when there are no details.
            var locationItems = await LoadLocationItemsAsync(allDetails, cancellationToken).ConfigureAwait(false);

            foreach (var item in pagedResult.Items)
            {
                List<WaitingInBatchItem> details = default;
                if (detailsByBatchId.TryGetValue(item.PurchaseBatchId, out details))
                {
                    if (details.HasVal())
                    {
                        foreach (var detail in details)
                        {
                            // Locations are looked up by the detail's material id; a detail
                            // without a match keeps its RecommendInLocationList.
                            if (locationItems != null && locationItems.TryGetValue(detail.MaterialNameListId, out var locations))
                            {
                                detail.RecommendInLocationList = locations;
                            }
                            // The preview check-in record is set per detail, awaited one after
                            // another.
                            await SetPreviewCheckInRecordAsync(detail, cancellationToken).ConfigureAwait(false);
                        }
                    }
                    // Rows with no entry in the dictionary keep their Detail as it was.
                    item.Detail = details;
                }
            }
        }

        private async Task<List<WaitingInBatchItem>> LoadPurchaseOrderDetailsAsync(
            long[] orderIds,
            CancellationToken cancellationToken = default)
        {
            // No ids means no query and an empty list.
            if (!orderIds.Any())
            {
                return new List<WaitingInBatchItem>();
            }
            // Same purchase-order filters as the merged list query, narrowed to the given ids and
            // read into memory. The two filters after the load run in C#: they keep only orders
            // the current user created or is listed in UpdaterList for, and only those whose
            // UnInNum is above 0.
            return (await _repository.Context.Queryable<PurchaseOrder, MaterialNameList, MaterialType, Project.DataEntity.Project, User, User, Dept>((p, m, t, j, user, userat, d) => p.ProjectId == j.Id && user.Id.ToString() == p.CreateUserId && userat.Id.ToString() == p.CreateUserIdAt && d.Id == p.DeptId)
           .Where((p, m, t, j) => ((int)p.Status == (int)DataStatus.Normal || (int)p.Status == (int)DataStatus.AuditSucess))
           .Where((p, m, t, j) => p.IsHold == (int)DataStatus.Normal)
           .Where((p, m) => m.IsDelete == (int)SelectFlag.Normal)
           .Where((p, m, t) => t.IsDelete == (int)SelectFlag.Normal)
           .Where((p, m, t, j) => m.Id == p.MaterialNameListId)
           .Where((p, m, t, j) => t.Id == m.MaterialTypeId)
           .Where((p, m, t, j) => p.TransferNum == 0 && p.State != PurchaseState.CloseWarehouse)
           .Where(p => orderIds.Contains(p.Id))
           .Select((p, m, t, j, user, userat, d) => new WaitingInBatchItem()
           {
               No = p.Code,
               BatchId = p.Id,
               PurchaseBatchId = p.Id,
               Materiallistname = m.Name,
               MaterialTypeId = m.MaterialTypeId,
               Materiallisttypeseconde = t.Name,
               Materiallistguige = m.MSize,
               Materiallistunittxt = m.UnitName,
               MaterialTypeName = t.Name,
               UnInNum = (p.Num - (p.InHoldNum + p.InNum)),
               MaterialNameListId = p.MaterialNameListId,
               InSource = GoodsSource.PlatformOrder,
               RoleBatchType = RoleBatchType.Normal,
               AllPycNum = p.Num,
               MaterialId = p.MaterialNameListId,
               BatchNo = p.Code,
               CreateTime = p.CreateTime,
               PlanDate = p.InTime,
               IsHold = p.IsHold,
               Desc = p.Remark,
               CreateUserId = p.CreateUserId,
               SpecModel = m.MSize,
               UpdaterList = p.UpdaterList,
               UpdateTime = p.UpdateTime,
               Creatorat = userat.Name,
               CreatorName = user.Name,
               DeptName = d.Name,
           }).ToListAsync(cancellationToken).ConfigureAwait(false))
             .Where(it => it.CreateUserId == Context.User.UserId.ToString()
             || it.UpdaterList.HasVal() && it.UpdaterList.Any(g => g == Context.User.UserId.ToString()))
             .Where(it => it.UnInNum > 0)
             .ToList();
        }

        /// <summary>
        /// Returns the distinct material ids of the details, skipping null entries; null or empty
        /// input returns null instead of an empty array, and LoadLocationItemsAsync checks for
        /// that.
        /// </summary>
        private static long[] ExtractMaterialIds(List<WaitingInBatchItem> items)
        {
            var ids = new HashSet<long>();
            if (items == null || items.Count == 0) return null;
            foreach (var item in items)
            {
                if (item == null) continue;
                var id = item.MaterialNameListId;
                ids.Add(id);
            }
            return ids.ToArray();
        }

        private async Task<IDictionary<long, IEnumerable<LocationItem>>> LoadLocationItemsAsync(
            List<WaitingInBatchItem> items,
            CancellationToken cancellationToken = default)
        {
            var materialIds = ExtractMaterialIds(items);
            if (materialIds == null)
            {
                return null;
            }
            // The returned dictionary is read by LoadBatchDetailsAsync using each detail's
            // MaterialNameListId as the key.
            return await _repository.ChangeRepository<SqlSugarRepository<InRecord>>()
                .GetRecommendInLocationAsync(materialIds, cancellationToken);
        }
    }
}
