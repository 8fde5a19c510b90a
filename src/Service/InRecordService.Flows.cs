/*
 * Serves three read paths over inbound warehouse records: a filtered, paged flow listing, an Excel
 * export built on that listing, and a paged inventory value detail. The listing is limited to the
 * projects returned by GetWarehouseProjectIds. After fetching a page, it attaches to each record
 * the ids of its unfinished batches. The export reuses the listing with an unbounded page size,
 * sums quantity and value while projecting rows, and appends a totals row. The value detail is a
 * separate query over records of type 入库, with its own sorting and a separately counted total.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RenneVik.Allowance.Abstraction;
using RenneVik.Authenticate.ValueTypes;
using RenneVik.Authentification.Abstraction;
using RenneVik.AuthorizeOperater;
using RenneVik.Caching.Abstractions;
using RenneVik.CAP.Abstraction;
using RenneVik.CBP.Abstraction;
using RenneVik.CBP.Abstraction.Request;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Exceptions;
using RenneVik.Extensions;
using RenneVik.Generic;
using RenneVik.Generic.Request;
using RenneVik.HardCost.Abstraction;
using RenneVik.HardCost.Abstraction.Request;
using RenneVik.HardCost.Abstraction.Response;
using RenneVik.Labor.Abstraction;
using RenneVik.Localization;
using RenneVik.Message.Abstraction;
using RenneVik.OperateHistory;
using RenneVik.Project.Abstraction;
using RenneVik.Project.Abstraction.Response;
using RenneVik.Project.Integration.Authenticate;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.Service.Operater;
using RenneVik.Warehouse.ValueType;
using Yitter.IdGenerator;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Utils;
using RenneVik.CachingKey;
using NStandard;
using RenneVik.CAP.Abstraction.Event;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务类
/// </summary>
public partial class InRecordService : BaseService, IInRecordService
{
		/// <summary>
		/// 通过入库日期获取入库记录流水
		/// </summary>
		/// <param name="request"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task<IPagedList<InRecordFlowsResponse>> GetFlowsByDateAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default)
		{
			var allProjectIds = await _warehouseAuthenticator.GetAllProjectIdAsync();
			// Only records of these projects are visible. If the caller names a project outside
			// the set, an empty page is returned without running the query, and Total is left
			// unset.
			var inProjectIds = await GetWarehouseProjectIds(request, cancellationToken);
			if (request.ProjectId != null && !inProjectIds.Contains(request.ProjectId.Value))
				return new PagedList<InRecordFlowsResponse>()
				{
					Items = [],
					Page = request.Page,
					PageSize = request.Size
				}; 

			// MaterialType is inner-joined through the left-joined material, so a record whose
			// material or material type has no match is dropped. The date filter applies only when
			// exactly two dates are given and includes both ends. For 采购入库 records, Num subtracts
			// the purchase summary's LabNum (Num 10, LabNum 3 gives 7); other types report the raw
			// Num. TotalValue treats a missing SinglePrice as 0. BigTotalValue stays null without
			// a CostTaxUnitPrice. InTaxTotalValue prefers the stored InTaxTotalMoney.
			var list = await _repository.AsQueryable()
							  .LeftJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
							 .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
							 .LeftJoin<PurchaseIntegrateSummary>((r, m, t, p) => p.EntryRecordId == r.Id)
							 .LeftJoin<Project.DataEntity.Project>((r, m, t, p, d) => d.Id == r.ProjectId)
							 .Where(r => r.IsDelete == 0 && inProjectIds.Contains(r.ProjectId))
							 .WhereIF(!request.InDate.IsEmpty() && request.InDate.Count == 2, r => SqlFunc.Between(r.InDate, request.InDate[0], request.InDate[1]))
							 .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
							 .WhereIF(!request.KeyWord.IsEmpty(), (r, m, t) => m.Name.Contains(request.KeyWord) || t.Name.Contains(request.KeyWord))
							 .WhereIF(!request.ProjectName.IsEmpty(), (r, m, t, p, d) => d.Name.Contains(request.ProjectName))
							 .WhereIF(!request.RecordKeyWord.IsEmpty(), r => r.OrderNo.Contains(request.RecordKeyWord) || r.CheckNo.Contains(request.RecordKeyWord))
							 .WhereIF(request.ProjectId != null, r => r.ProjectId == request.ProjectId)
							 .WhereIF(request.Type != null, (r, m, t, p, d) => r.Type == request.Type)
							 .WhereIF(request.IsExpire != null, (r, m, t, p, d) => r.IsExpire == request.IsExpire)
							 .Select((r, m, t, p, d) => new InRecordFlowsResponse
							 {
								 Id = r.Id,
								 Name = m.Name,
								 MaterialType = t.Name,
								 MaterialName = m.Name,
								 Model = r.Model,
								 ModelId = r.ModelId,
								 Unit = m.UnitName,
								 InAccountNo = p == null ? "" : p.InAccountNo,
								 Time = r.InDate,
								 ActualNum = r.Num,
								 Type = r.Type,
								 Num = r.Type == InRecordType.采购入库 ? r.Num - (p == null ? 0 : p.LabNum) : r.Num,
								 TotalValue = r.Num * (r.SinglePrice ?? 0),
								 BigTotalValue = r.CostTaxUnitPrice == null ? null : r.Num * (r.CostTaxUnitPrice ?? 0),
								 InTaxTotalValue = r.InTaxTotalMoney ?? ((r.SinglePrice ?? 0) * r.Num),
								 ProjectName = d.Name,
								 ProjectId = r.ProjectId,
								 IsExpire = r.IsExpire,
								 OutDate = r.OutDate
							 })
							 .ToPagedListAsync(request.Page, request.Size, cancellationToken);
			// Batch lookups cover only the records on the current page, so one query serves the
			// whole page.
			if (!list.Items.IsEmpty())
			{
				var recordIds = list.Items.Select(p => p.Id).ToList();
				// Only non-deleted batches whose status is not 已完结 count.
				var inRecordId2BatchFlags = await _batchRepository.AsQueryable()
					 .Where(b => b.IsDelete == 0 && b.Status != BatchStatus.已完结)
					 .Where(b => recordIds.Contains(b.InRecordId))
					 .Select(b => new { b.Id, b.InRecordId })
					 .ToListAsync(cancellationToken);
				// Groups batch ids by record. Records with no open batch keep whatever BatchIds
				// they already had.
				var idAndBatchFlag = inRecordId2BatchFlags.ToLookup(p => p.InRecordId).ToDictionary(p => p.Key, p => p.Select(p => p.Id).ToArray());
				foreach (var item in list.Items)
				{
					if (idAndBatchFlag.TryGetValue(item.Id, out var val))
						item.BatchIds = val;
				}
			}
			return list;
		}
		/// <summary>
		/// 获取 入库记录流水 excel 文件
		/// </summary>
		/// <param name="request"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task<FileResult> GetFlowsByDateFileAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default)
		{
			// Page is reset and Size is raised to int.MaxValue so that every matching row comes
			// back in a single page for export.
			request.Page = default;
			request.Size = int.MaxValue;
			var query = await GetFlowsByDateAsync(request, cancellationToken);


			// The running totals are updated inside the Select lambda, so they are only complete
			// once ToList has enumerated every row.
			double totalNum = 0;
			double totalPrice =0;

			// 将查询结果转换为Excel格式
			var excelData = query.Items.Select(r =>
			{
				// Null quantities and values add 0.
				totalNum += ((double?)r.Num) ?? 0;
				totalPrice += ((double?)r.TotalValue) ?? 0;
				return new
				{
					材料编码 = r.Number,
					材料名称 = r.Name,
					材料类型 = r.MaterialType,
					材料型号 = r.MaterialName,
					规格型号 = r.Model,
					单位 = r.Unit,
					数量 = r.Num,
					单价 = PriceFormat(r.TotalValue, r.Num),
					总价值 = r.TotalValue,
					所属项目 = r.ProjectName,
					入库日期 = r.Time?.ToString("yyyy-MM-dd"),
					出库日期 = r.OutDate?.ToString("yyyy-MM-dd"),
					单据类型 = r.Type.ValueToDescription(),
				};
			}).ToList();

			// The totals row reuses the exact anonymous shape, which lets it join the same list.
			// The 单位 column carries the 合计 label, and the unit price is derived from the summed
			// value over the summed quantity.
			excelData.Add(new
			{
				材料编码 = "",
				材料名称 = "",
				材料类型 = "",
				材料型号 = "",
				规格型号 = "",
				单位 = "合计",
				数量 = (decimal)totalNum,
				单价 = PriceFormat(totalPrice, totalNum),
				总价值 = (decimal)totalPrice,
				所属项目 = "",
				入库日期 = "",
				出库日期 = "",
				单据类型 = ""
			});

			// 创建内存流
			var stream = new MemoryStream();

			// 将数据写入Excel工作表
			await stream.SaveAsAsync(excelData);
			// The stream is rewound after writing so that the file result is read from the start
			// rather than from the end.
			stream.Seek(0, SeekOrigin.Begin);

			// The download name takes the current time and turns dashes into 年, the space into 月
			// and colons into 时, then appends 分 before the fixed title.
			return new FileStreamResult(stream, "application/octet-stream")
			{
				// 设置导出Excel文件名
				FileDownloadName = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace("-", "年").Replace(" ", "月").Replace(":", "时") + "分"}材料出入库明细表.xlsx"
			};
		}
		/// <summary>
		/// 库存价值明细
		/// </summary>
		/// <param name="request"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task<IPagedList<InventoryValueDetailResponse>> InventoryValueDetailAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
		{
			// Filled in by ToPageListAsync with the full match count, not just the page size.
			RefAsync<int> total = 0;
			// Only records of type 入库 are included, both joins are inner, and the month filter
			// compares InDate and FilterMonth as yyyyMM strings. Without a caller-chosen sort,
			// rows come newest Id first.
			var list = await _repository.AsQueryable()
							 .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
							 .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
							 .Where(r => r.IsDelete == 0 && (int)r.Type == (int)InRecordType.入库)
							 .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
							 .WhereIF(request.FilterMonth.HasValue, r => r.InDate.ToString("yyyyMM") == request.FilterMonth.Value.ToString("yyyyMM"))
							 .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
							 .Select((r, m, t) => new InventoryValueDetailResponse
							 {
								 Id = r.Id,
								 Name = m.Name,
								 MaterialType = t.Name,
								 Time = r.InDate,
								 Num = r.Num,
								 Unit = m.UnitName,
								 TotalValue = r.Num * r.SinglePrice!.Value,
							 })
							 .OrderBuilder(request, defaultOrderFiled: "Id", defaultOrderDesc: true)
							 .ToPageListAsync(request.Page, request.Size, total, cancellationToken);

			// The page and size echo the request, and Total comes from the RefAsync counter.
			return new PagedList<InventoryValueDetailResponse>()
			{
				Items = list,
				Page = request.Page,
				PageSize = request.Size,
				Total = total
			};
		}
}
