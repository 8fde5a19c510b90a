/*
 * Drives the warehouse stock-in routes end to end over HTTP against the shared test host and
 * database: plan and order acceptance, held stock-in records, in-orders, refunds and the CAP
 * message handlers. Setup creates materials A and B, their stock rows and a provider once per run
 * and keeps their ids in static fields, which every later test reuses. Plan and Order build
 * purchase documents through the purchasing routes and read back line ids by SQL; Accept shapes
 * the acceptance body. Because the tests share rows and compare before/after counts and stock,
 * they rely on the collection running them one at a time.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.CAP.Abstraction;
using RenneVik.Project.Integration.Authenticate;
using RenneVik.Request;
using RenneVik.Warehouse;
using RenneVik.Warehouse.Request;

namespace Warehouse.Tests;

/// <summary>Stock-in: receiving and acceptance (J15), stock-in records and in-orders (J16), refunds to suppliers (J17).</summary>
[Collection(nameof(WarehouseCollection))]
public class StockInTests(WarehouseFactory factory)
{
    /// <summary>
    /// The project that user 51 belongs to and that every created row is filed under.
    /// </summary>
    private const long Project = 5111;
    private const string In = "/api/wh/in-record/";
    /// <summary>
    /// Static so the ids outlive the per-test class instances xUnit creates; zero in _a marks that
    /// Setup has not yet run.
    /// </summary>
    private static long _a, _b, _provider;

    /// <summary>
    /// The records below bind only the response properties the assertions read; other JSON
    /// properties are ignored.
    /// </summary>
    private record Preview(decimal PassNum, int CheckinResult, int IsSecondCheckin);
    private record Line(long Id, decimal UnInNum, Preview? PreviewCheckinRecord);
    private record Batch(int InSource, decimal AllPassNum, decimal PartPassNum, decimal TotalNum, decimal ReplenishNum, int MaterialTotalNum, int CheckinState, int ShowState, List<Line> Detail);
    private record Stats(int CheckinFinish, int CheckinPart, int CheckinPending);
    private record Record(long Id, decimal Num, decimal CanRefundNum, int IsHold, int IsDelete, int PrintTimes, string? BatchNo);
    private record Deepen(decimal PassNum, decimal ReplenishTotalNum, int CanReplenish, int ApplyState);
    private record Checkin(long? PurchaseDeepenId, decimal PassNum, int CheckinResult, int IsSecondCheckin);
    private record Placed(long Id, decimal Num);
    private record Stock(long Id, long MaterialNameListId, decimal Num, List<Placed>? LocationItems, List<Placed>? LockRealTimeVos);

    private long Id(string sql) => factory.Scalar<long>(sql);
    /// <summary>
    /// Wraps the query as a subquery and joins its ids into one comma-separated string ordered by
    /// id, so the array is ascending and callers index lines in the order they were posted.
    /// </summary>
    private long[] Ids(string sql) => factory.Scalar<string>($"SELECT string_agg(id::text, ',' ORDER BY id) FROM ({sql}) x").Split(',').Select(long.Parse).ToArray();
    private static async Task<T> Get<T>(HttpClient c, string url) => (await c.GetFromJsonAsync<T>(url))!;
    /// <summary>
    /// A body is attached whenever one is given, even to GET and DELETE, because some routes read
    /// their filter from the body of a GET.
    /// </summary>
    private static Task<HttpResponseMessage> Send(HttpClient c, HttpMethod method, string url, object? body = null) =>
        c.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) });
    private static async Task<T> Read<T>(Task<HttpResponseMessage> send) => (await (await send).Content.ReadFromJsonAsync<T>())!;
    /// <summary>
    /// Returns the "message" property of a 400 response; any other status yields "not refused", so
    /// an equality assertion on the message fails with readable text instead of throwing.
    /// </summary>
    private static async Task<string?> Message(HttpClient c, HttpMethod method, string url, object? body = null) =>
        await Send(c, method, url, body) is { StatusCode: HttpStatusCode.BadRequest } r ? (await r.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString() : "not refused";
    /// <summary>Materials A and B as the caller's summary page shows them.</summary>
    private static async Task<Stock[]> Stocks(HttpClient c) =>
        [.. (await c.Post<Paged<Stock>>("/api/wh/real-time-summary/summarypage", new { page = 1, size = 10, keyWord = "SIN5111-" })).Items.Where(s => s.MaterialNameListId == _a || s.MaterialNameListId == _b).OrderBy(s => s.MaterialNameListId != _a)];
    /// <summary>
    /// An xlsx file is a ZIP package, so a successful response whose first two bytes are "PK" is
    /// taken as a spreadsheet.
    /// </summary>
    private static async Task<bool> IsXlsx(HttpResponseMessage r) => r.IsSuccessStatusCode && (await r.Content.ReadAsByteArrayAsync()).Take(2).SequenceEqual("PK"u8.ToArray());

    /// <summary>Materials A (50 in stock) and B (none) and a provider: once per run.</summary>
    private async Task<HttpClient> Setup()
    {
        // A fresh client is returned on every call, but the data below is created only on the
        // first call.
        var c = factory.User(51, "Ivy", Project);
        if (_a > 0) return c;
        // The material type is created first because both materials need its id, read back by its
        // code.
        Assert.True(await c.Post<bool>("/api/wh/material-type/add", new { name = "SinT5111", code = "SinT5111", parentId = 0 }));
        var type = Id("SELECT id FROM wh_material_type WHERE code = 'SinT5111'");
        foreach (var x in new[] { "A", "B" })
            Assert.True(await c.Post<bool>("/api/wh/material-name-list/set", new { projectId = Project, code = "SIN5111-" + x, name = "SIN5111 " + x, unitName = "t", materialTypeId = type }));
        (_a, _b) = (Id("SELECT id FROM wh_material_name_list WHERE code = 'SIN5111-A'"), Id("SELECT id FROM wh_material_name_list WHERE code = 'SIN5111-B'"));
        // A starts with 50 in stock and B with none; tests compare stock against snapshots instead
        // of these values.
        foreach (var (m, n) in new[] { (_a, 50), (_b, 0) })
            Assert.True(await c.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = m, num = n, availableNum = n }));
        Assert.True(await c.Post<bool>("/api/wh/provider/set", new { name = "SIN5111 Supply" }));
        _provider = Id("SELECT id FROM wh_provider WHERE name = 'SIN5111 Supply'");
        return c;
    }
    /// <summary>An approved purchase plan with one line per (material, number), through the purchasing routes.</summary>
    private async Task<(long Plan, long[] Lines)> Plan(HttpClient c, string batchNo, params (long Material, decimal Num)[] lines)
    {
        // The batch number is also the lookup key, so each test passes its own unique number.
        Assert.True(await c.Post<bool>("/api/wh/purchase-batch/set", new { projectId = Project, batchNo, inSource = 1, purchaseState = 2, checkinState = 1, inState = 1, showState = 1 }));
        var plan = Id($"SELECT id FROM wh_purchase_batch WHERE batch_no = '{batchNo}'");
        foreach (var (m, n) in lines)
            Assert.True(await c.Post<bool>("/api/wh/purchase-deepen/set", new { projectId = Project, purchaseBatchId = plan, materialNameListId = m, purchaseNum = n, realPurchaseNum = n, realSinglePrice = 2.5, checkinState = 1, inState = 1, checkinResult = 1, canReplenish = 1 }));
        // Line ids come back ascending, so index i matches the i-th (material, number) pair given.
        return (plan, Ids($"SELECT id FROM wh_purchase_deepen WHERE purchase_batch_id = {plan}"));
    }
    /// <summary>A placed purchase order with one line per (material, number), through the purchasing routes.</summary>
    private async Task<(long Order, long[] Lines)> Order(HttpClient c, string orderNo, params (long Material, decimal Num)[] lines)
    {
        Assert.True(await c.Post<bool>("/api/wh/purchase-order/set", new { orderNo, providerId = _provider, status = 2, projectId = Project, checkInStatus = 1, inStatus = 1, showStatus = 1 }));
        var order = Id($"SELECT id FROM wh_purchase_order WHERE order_no = '{orderNo}'");
        foreach (var (m, n) in lines)
            Assert.True(await c.Post<bool>("/api/wh/purchase-order-detail/set", new { orderId = order, materialId = m, purchaseNum = n, purchaseUnitPrice = 4, checkInStatus = 1, inStatus = 1, checkInResult = 1, projectId = Project }));
        return (order, Ids($"SELECT id FROM wh_purchase_order_detail WHERE order_id = {order}"));
    }

    /// <summary>
    /// Each item's Real feeds both realPurchaseNum and deliveryNum and Pass feeds passNum; every
    /// item puts one unit at location 5, and appearanceDesc becomes the check-in record's remark.
    /// </summary>
    private static object Accept(int source, long? batch, params (long Line, long Material, decimal Real, decimal Pass)[] items) => new
    {
        inSource = source, purchaseBatchId = batch, canRefund = true, appearanceDesc = "dry",
        items = items.Select(i => new { purchaseDeepenId = i.Line, materialNameListId = i.Material, singlePrice = 2.5, realPurchaseNum = i.Real, deliveryNum = i.Real, passNum = i.Pass, canReplenish = true, locationDesc = "[{\"id\":5,\"num\":1}]" }),
    };
    /// <summary>
    /// The list route returns every check-in record, so the line filter is applied here on the
    /// client.
    /// </summary>
    private static async Task<List<Checkin>> Checkins(HttpClient c, long line) =>
        (await c.Post<List<Checkin>>("/api/wh/checkin-record/list", new { })).Where(x => x.PurchaseDeepenId == line).ToList();
    /// <summary>
    /// Material 0 leaves the material filter open, so all of an order's waiting lines come back;
    /// ids are sorted to compare with the ascending ids from Order.
    /// </summary>
    private static async Task<List<long>> OpenOrderLines(HttpClient c, string orderNo, long material = 0) =>
        (await c.Post<Paged<Line>>(In + "waitingcheckinbymaterial", new { page = 1, size = 10, batchNo = orderNo, materialNameListId = material })).Items.Select(i => i.Id).Order().ToList();

    [Fact]
    public async Task Plans_and_orders_are_received_accepted_and_counted()
    {
        var c = await Setup();
        // Snapshot of the batch counters, so the later comparison checks only the change this test
        // makes.
        var before = await c.Post<Stats>(In + "waitinginbatchlistcountinfo", new { });
        var (plan, l) = await Plan(c, "SIN5111-P-1", (_a, 100), (_b, 40));
        var waiting = Assert.Single((await c.Post<Paged<Batch>>(In + "waitinginbatchlist", new { page = 1, size = 10, batchNo = "SIN5111-P-1" })).Items);
        // Before acceptance each line still waits for its full planned number.
        Assert.Equal([100m, 40m], waiting.Detail.Select(d => d.UnInNum));
        // 90 of 100 and 40 of 40 pass: check-in and stock-in records, stock, line and plan statistics.
        var stock = await Stocks(c);
        Assert.True(await c.Post<bool>(In + "waitingcheckandacceptnum", Accept(1, plan, (l[0], _a, 100, 90), (l[1], _b, 40, 40))));
        // Only the passed numbers enter stock: A grows by 90, not by the 100 delivered, and B by
        // 40.
        Assert.Equal([stock[0].Num + 90, stock[1].Num + 40], (await Stocks(c)).Select(x => x.Num));
        var read = await Get<Batch>(c, $"{In}waitinginbatchdetailbyid?id={plan}");
        // One line passed fully and one partly, giving 1 and 1; the total is 100 + 40 = 140 and
        // nothing was replenished.
        Assert.Equal((1m, 1m, 140m, 0m, 2, 3, 4), (read.AllPassNum, read.PartPassNum, read.TotalNum, read.ReplenishNum, read.MaterialTotalNum, read.CheckinState, read.ShowState));
        Assert.Contains((await Read<Paged<JsonElement>>(Send(c, HttpMethod.Get, In + "flows-by-date", new { page = 1, size = 100, keyWord = "SIN5111" }))).Items, x => x.GetProperty("num").GetDecimal() == 90);
        // Each line's preview check-in shows its passed number; the partial line carries result 2
        // and the full one result 3, and neither is a second check-in.
        Assert.Equal([new Preview(90, 2, 0), new Preview(40, 3, 0)], read.Detail.Select(d => d.PreviewCheckinRecord));
        // Sorted in descending order because the route does not fix the order of the two records.
        Assert.Equal([90m, 40m], (await Get<List<JsonElement>>(c, $"{In}waitinginbatchcheckindetailbyid?id={plan}")).Select(r => r.GetProperty("num").GetDecimal()).OrderDescending());
        // The `with` copy demands that only the partly-passed counter moved, and by exactly one.
        Assert.Equal(before with { CheckinPart = before.CheckinPart + 1 }, await c.Post<Stats>(In + "waitinginbatchlistcountinfo", new { }));
        var page = await c.Post<JsonElement>("/api/wh/checkin-record/getpage", new { filters = new[] { new { field = "PurchaseDeepenId", value = l[1].ToString() } } });
        // The remark of B's check-in record is the "dry" appearance text sent by Accept.
        Assert.Equal("dry", Assert.Single(page.GetProperty("page").GetProperty("items").EnumerateArray()).GetProperty("remark").GetString());
        // An order's lines wait by material until accepted; the order's statistics follow.
        var (order, o) = await Order(c, "SIN5111-PO-1", (_a, 10), (_b, 10));
        // Neither order line has been accepted yet, so both wait.
        Assert.Equal(o, await OpenOrderLines(c, "SIN5111-PO-1"));
        Assert.Equal([o[1]], await OpenOrderLines(c, "SIN5111-PO-1", _b));
        // Source 5 with no batch id accepts an order line; only line o[0] is accepted here.
        Assert.True(await c.Post<bool>(In + "waitingcheckandacceptnum", Accept(5, null, (o[0], _a, 10, 10))));
        Assert.Equal([o[1]], await OpenOrderLines(c, "SIN5111-PO-1"));
        var orderRead = await Get<Batch>(c, $"{In}waitinginbatchdetailbyid?id={order}");
        // The total is 10 + 10 = 20 across both lines, although only one has been accepted.
        Assert.Equal((5, 1m, 20m, 2, 2, 2), (orderRead.InSource, orderRead.AllPassNum, orderRead.TotalNum, orderRead.MaterialTotalNum, orderRead.CheckinState, orderRead.ShowState));
        // Both statistics routes return true for an existing plan or order.
        Assert.True(await Read<bool>(Send(c, HttpMethod.Put, $"{In}purchase-batch-statics/{plan}")));
        Assert.True(await Read<bool>(Send(c, HttpMethod.Put, $"{In}purchase-order-statics/{order}")));
    }

    [Fact]
    public async Task Acceptance_rules_refuse_bad_items_lines_are_replenished_rejected_stopped_and_deleted_and_shipped_batches_listed()
    {
        var c = await Setup();
        const string Accept_ = In + "waitingcheckandacceptnum";
        // A body with no items is refused before any item is checked.
        Assert.Equal("错误的请求", await c.Refused(HttpMethod.Post, Accept_, new { inSource = 1, items = Array.Empty<object>() }));
        // Each row breaks one item rule in turn: no material, zero delivery, a negative passed
        // number, and a location entry whose id is 0.
        foreach (var (material, delivery, pass, location, message) in new[] { (0L, 1, 1, "[]", "物料信息必填"), (_a, 0, 1, "[]", "配送数量必须大于零"), (_a, 1, -1, "[]", "合格数量必须大于或等于零"), (_a, 1, 1, "[{\"id\":0}]", "存在不合格的存放地数据") })
            Assert.Equal(message, await Message(c, HttpMethod.Post, Accept_, new { items = new[] { new { materialNameListId = material, deliveryNum = delivery, passNum = pass, locationDesc = location } } }));
        // A delivery other than the line's real number is a replenishment beside the first acceptance; a full one replaces them all.
        var (plan, l) = await Plan(c, "SIN5111-P-2", (_a, 100), (_b, 30), (_b, 5));
        // Reads a purchase line so its pass, replenish and state fields can be checked after each
        // step.
        Task<Deepen> Line(long id) => Get<Deepen>(c, $"/api/wh/purchase-deepen/get?id={id}");
        Assert.True(await c.Post<bool>(Accept_, Accept(1, plan, (l[0], _a, 100, 90))));
        // This delivery of 10 differs from the line's real number of 100, so it is recorded as a
        // replenishment beside the first acceptance.
        Assert.True(await c.Post<bool>(Accept_, Accept(1, plan, (l[0], _a, 10, 10))));
        Assert.Equal([0, 1], (await Checkins(c, l[0])).Select(x => x.IsSecondCheckin).Order());
        // The passed number adds up to 90 + 10 = 100, and the replenished total holds the 10.
        Assert.Equal((100m, 10m), await Line(l[0]) is var d ? (d.PassNum, d.ReplenishTotalNum) : default);
        Assert.Equal(10m, (await Get<Batch>(c, $"{In}waitinginbatchdetailbyid?id={plan}")).ReplenishNum);
        // A delivery equal to the real number replaces both earlier check-ins.
        Assert.True(await c.Post<bool>(Accept_, Accept(1, plan, (l[0], _a, 100, 100))));
        Assert.Equal(new Checkin(l[0], 100, 3, 0), Assert.Single(await Checkins(c, l[0])));
        // The replacement also clears the replenished total.
        Assert.Equal(0m, (await Line(l[0])).ReplenishTotalNum);
        // Rejecting a plan line at the gate: refused stock-in, one "not checked" record however often; the reject-inbound route takes order lines only.
        foreach (var url in new[] { "rejectin", "stopreplenish" })
            Assert.Equal(("ID参数验证失败", "资源不存在"), (await c.Refused(HttpMethod.Get, $"{In}{url}?id=0"), await c.Refused(HttpMethod.Get, $"{In}{url}?id=424242")));
        // Rejecting the same plan line twice succeeds both times.
        Assert.True(await Get<bool>(c, $"{In}rejectin?id={l[1]}") && await Get<bool>(c, $"{In}rejectin?id={l[1]}"));
        // Even after two rejections the line has a single check-in record, with result 7, and its
        // apply state is 11.
        Assert.Equal((11, 7), ((await Line(l[1])).ApplyState, Assert.Single(await Checkins(c, l[1])).CheckinResult));
        // The reject-inbound route returns false for a plan line.
        Assert.False(await c.Post<bool>($"{In}reject-inbound/{l[1]}", new { }));
        Assert.True(await Get<bool>(c, $"{In}stopreplenish?id={l[2]}"));
        // Stopping replenishment clears the line's replenish flag.
        Assert.Equal(0, (await Line(l[2])).CanReplenish);
        // Order lines: rejected (with a "rejected" record) or deleted, they leave the waiting list.
        var (_, o) = await Order(c, "SIN5111-PO-2", (_a, 3), (_b, 3), (_a, 2));
        // The same rejectin route accepts order lines too, beside reject-inbound below.
        Assert.True(await Get<bool>(c, $"{In}rejectin?id={o[0]}"));
        Assert.True(await c.Post<bool>($"{In}reject-inbound/{o[1]}", new { }));
        // Both rejection routes leave an order line with one record of result 6.
        Assert.Equal([6, 6], (await Checkins(c, o[0])).Concat(await Checkins(c, o[1])).Select(x => x.CheckinResult));
        Assert.True(await Get<bool>(c, $"{In}deletebatchdetailbyid?id={o[2]}"));
        Assert.False(await Get<bool>(c, $"{In}deletebatchdetailbyid?id=424242"));
        // With two lines rejected and the third deleted, the order has nothing left waiting.
        Assert.Empty(await OpenOrderLines(c, "SIN5111-PO-2"));
        // Unknown ids make both statistics routes return false rather than refuse.
        Assert.False(await Read<bool>(Send(c, HttpMethod.Put, $"{In}purchase-batch-statics/424242")));
        Assert.False(await Read<bool>(Send(c, HttpMethod.Put, $"{In}purchase-order-statics/424242")));
        // Shipped batches (of other systems) are listed by material and date; only their inspected or fulfilled lines are offered.
        factory.Scalar<int>($"""
            INSERT INTO wh_purchase_batch (id, batch_no, in_source, purchase_type, status, material_name_list_id, single_price, provider_id, qualified_num, purchase_order_no, shipment_date)
                VALUES (5111101, 'SIN5111-SEA-1', 1, 0, 1, {_a}, 6.5, {_provider}, 12, 'SIN5111-PO-SEA', '2025-05-02'), (5111102, 'SIN5111-SEA-2', 1, 0, 2, {_b}, 3, {_provider}, 4, 'SIN5111-PO-X', '2025-07-02');
            INSERT INTO wh_purchase_deepen (id, purchase_batch_id, material_name_list_id, purchase_num, apply_state, material_name, unit)
                VALUES (5111111, 5111101, {_a}, 12, 12, 'Sea A', 't'), (5111112, 5111101, {_b}, 5, 9, 'Sea B', 'kg'), (5111113, 5111101, {_b}, 5, 2, 'Sea C', 'kg');
            INSERT INTO wh_purchase_deepen_order (id, deepen_id, apply_id, purchase_order_no)
                VALUES (5111121, 5111111, 5111121, 'SIN5111-PO-SEA'), (5111122, 5111112, 5111122, 'SIN5111-PO-SEA'), (5111123, 5111113, 5111123, 'SIN5111-PO-SEA');
            SELECT 1
            """);
        // Like flows-by-date, this route takes its filter and paging from the body of a GET.
        async Task<List<JsonElement>> Shipped(object filter) => (await Read<Paged<JsonElement>>(Send(c, HttpMethod.Get, In + "waiting-check-in-material-list", filter))).Items;
        Assert.Equal(["SIN5111-SEA-1", "SIN5111-SEA-2"], (await Shipped(new { pageNo = 1, pageSize = 10, batchNo = "SIN5111-SEA" })).Select(b => b.GetProperty("batchNo").GetString()).Order());
        // The shipment date range leaves only the second batch.
        var july = Assert.Single(await Shipped(new { pageNo = 1, pageSize = 10, batchNo = "SIN5111-SEA", shipmentDateRange = new[] { "2025-07-01", "2025-07-31" } }));
        // The purchase number reported is the batch's qualified_num of 4, and the provider name is
        // joined from the provider id.
        Assert.Equal(("SIN5111 B", "SIN5111 Supply", 4m), (july.GetProperty("materiallistname").GetString(), july.GetProperty("providerName").GetString(), july.GetProperty("purchaseNum").GetDecimal()));
        var lines = await Get<List<JsonElement>>(c, $"{In}batch-check-in-purchase-deepen-list/5111101");
        // The line with apply state 2 is left out; the tuples are sorted so they compare in id
        // order.
        Assert.Equal([(5111111L, "Sea A", 12m), (5111112L, "Sea B", 5m)], lines.Select(x => (x.GetProperty("purchaseDeepenId").GetInt64(), x.GetProperty("materialName").GetString(), x.GetProperty("purchaseNum").GetDecimal())).Order());
    }

    [Fact]
    public async Task Held_stock_in_records_are_entered_printed_reported_and_gathered_in_orders()
    {
        var c = await Setup();
        // Both records are held and point at the same purchase line id, which no plan in these
        // tests creates; each places its whole number at location 5111201 at a unit price of 2.
        foreach (var (m, n) in new[] { (_a, 5m), (_b, 3m) })
            Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, batchNo = "SIN5111-RK-01", purchaseDeepenId = 5111900, materialNameListId = m, num = n, canRefundNum = n, type = 3, isHold = 1, singlePrice = 2, locationDesc = $"[{{\"id\":5111201,\"num\":{n}}}]" }));
        // Held records have not yet entered stock, so this snapshot is the base for the checks
        // after entering.
        var stock = await Stocks(c);
        async Task<decimal> Cost(long id) => (await Get<JsonElement>(c, $"/api/wh/real-time-summary/get?id={id}")).GetProperty("cost").GetDecimal();
        var costs = (await Cost(stock[0].Id), await Cost(stock[1].Id));
        // Sorted by number, so ids[0] is B's record (3) and ids[1] is A's (5).
        var held = (await Get<List<Record>>(c, In + "getinrecordhold")).Where(r => r.BatchNo == "SIN5111-RK-01").OrderBy(r => r.Num).ToList();
        Assert.Equal([1, 1], held.Select(r => r.IsHold));
        List<long> ids = [.. held.Select(r => r.Id)];
        // The route answers with the batch number as plain text, which is why the raw string is
        // read.
        Assert.Equal("SIN5111-RK-01", await (await c.PostAsJsonAsync(In + "addinrecordin", new { inRecordIds = ids, inDate = "2025-05-06" })).Content.ReadAsStringAsync());
        // The test producer keeps every published message; the change message must carry the
        // entered ids in the same order.
        Assert.Contains(((MQProducer)factory.Services.GetRequiredService<IMQProducer>()).Published, p => p.Message is WarehouseCapChangedMsg m && m.InRecordIds.SequenceEqual(ids));
        // Entered records go into stock, with their cost, location and a ledger row each.
        var entered = await Stocks(c);
        Assert.Equal([stock[0].Num + 5, stock[1].Num + 3], entered.Select(x => x.Num));
        // Cost grows by number × unit price: 5 × 2 = 10 for A and 3 × 2 = 6 for B.
        Assert.Equal((costs.Item1 + 10, costs.Item2 + 6), (await Cost(stock[0].Id), await Cost(stock[1].Id)));
        Assert.Equal([5m, 3m], entered.Select(x => x.LocationItems!.Single(l => l.Id == 5111201).Num));
        // Each material gains a ledger row whose number is the amount entered and whose
        // after-number equals the stock now shown.
        foreach (var (x, n) in entered.Zip([5m, 3m]))
            Assert.Contains((await c.Post<Paged<JsonElement>>("/api/wh/real-time-detail/query", new { page = 1, size = 100, id = x.Id })).Items, d => d.GetProperty("num").GetDecimal() == n && d.GetProperty("afterNum").GetDecimal() == x.Num);
        // A requisition's lock shows beside the stock.
        Assert.True(await c.Post<bool>("/api/wh/apply-list/addapply", new { materialNameListId = _a, applyNum = 1.5 }));
        // Requisitioning 1.5 of A shows as a lock of 1.5 beside A's stock.
        Assert.Contains((await Stocks(c))[0].LockRealTimeVos!, l => l.Num == 1.5m);
        Assert.Equal(["SIN5111-A", "SIN5111-B"], (await Get<List<JsonElement>>(c, In + "getinrecordsucceed/SIN5111-RK-01")).Select(x => x.GetProperty("mCode").GetString()).Order());
        Assert.True(await c.Post<bool>(In + "updateprinttimes", ids));
        // Entering released the hold, and the print route raised the print count to 1.
        Assert.Equal((0, 1), await Get<Record>(c, $"{In}get?id={ids[0]}") is var r ? (r.IsHold, r.PrintTimes) : default);
        // Reports: flows of a purchase line, flows by date and project, inventory value, each with its spreadsheet.
        Assert.Equal(2, (await c.Post<Paged<Record>>(In + "flows", new { page = 1, size = 10, purchaseDeepenId = 5111900 })).Total);
        Assert.True(await IsXlsx(await c.PostAsJsonAsync(In + "export", new { purchaseDeepenId = 5111900 })));
        var may = new { page = 1, size = 10, keyWord = "SIN5111", inDate = new[] { "2025-05-01", "2025-05-31" } };
        // The total value is number × unit price 2: 3 → 6 and 5 → 10; pairs are sorted because the
        // route fixes no order.
        Assert.Equal([(3m, 6m), (5m, 10m)], (await Read<Paged<JsonElement>>(Send(c, HttpMethod.Get, In + "flows-by-date", may))).Items.Select(x => (x.GetProperty("num").GetDecimal(), x.GetProperty("totalValue").GetDecimal())).Order());
        Assert.True(await IsXlsx(await Send(c, HttpMethod.Get, In + "flows-by-date-file", may)));
        Assert.Equal(2, (await c.Post<Paged<JsonElement>>(In + "inventory-value-detail", new { page = 1, size = 10, keyWord = "SIN5111", filterMonth = "2025-05-01" })).Total);
        Assert.True(await IsXlsx(await c.PostAsJsonAsync(In + "export-inventory-value-detail-data", new { keyWord = "SIN5111" })));
        Assert.True(await Get<bool>(c, $"{In}deleteinrecordhold?id={ids[1]}"));
        // Deleting a record leaves it readable with IsDelete set to 1.
        Assert.Equal(1, (await Get<Record>(c, $"{In}get?id={ids[1]}")).IsDelete);
        // In-orders gather stock-in records; an update changes the number and address only.
        foreach (var (orderNo, status) in new[] { ("SIN5111-IN-1", 0), ("SIN5111-IN-2", 1) })
            Assert.True(await c.Post<bool>("/api/wh/in-order/set", new { orderNo, providerId = _provider, projectId = Project, status, remark = "r" }));
        var orders = (await c.Post<List<JsonElement>>("/api/wh/in-order/list", new { })).Select(o => (No: o.GetProperty("orderNo").GetString()!, Id: o.GetProperty("id").GetInt64())).Where(o => o.No.StartsWith("SIN5111-IN-")).ToList();
        Assert.Equal(["SIN5111-IN-1", "SIN5111-IN-2"], orders.Select(o => o.No));
        var io = orders[0].Id;
        // A stock-in record joins the in-order through orderId.
        Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, orderId = io, materialNameListId = _b, num = 7, type = 3 }));
        // The update sends only the id, the order number and an address, yet the remark and
        // provider set at creation survive, as the next assertions show.
        Assert.True(await c.Post<bool>("/api/wh/in-order/set", new { id = io, orderNo = "SIN5111-IN-1b", address = "gate" }));
        var got = await Get<JsonElement>(c, $"/api/wh/in-order/get?id={io}");
        Assert.Equal(("SIN5111-IN-1b", "gate", "r", "SIN5111 Supply"), (got.GetProperty("orderNo").GetString(), got.GetProperty("address").GetString(), got.GetProperty("remark").GetString(), got.GetProperty("providerName").GetString()));
        Assert.Equal(("SIN5111-B", 7m), Assert.Single(got.GetProperty("records").EnumerateArray()) is var rec ? (rec.GetProperty("materialCode").GetString(), rec.GetProperty("num").GetDecimal()) : default);
        // An in-order goes through its audit (scene 7) and leaves workflow records.
        Assert.True(await c.Post<bool>("/api/wh/audit-scene/set", new { id = 7, name = "in-order", startSequence = 1, isMandatorySign = false }));
        Assert.True(await c.Post<bool>("/api/wh/audit-roles/set", new { sceneId = 7, sequence = 1, name = "SIN5111-io" }));
        Assert.True(await c.Post<bool>("/api/wh/auditors/set", new { sceneId = 7, roleId = Id("SELECT id FROM wh_audit_roles WHERE name = 'SIN5111-io'"), personnelId = 51, name = "Ivy", projectId = Project }));
        Assert.True(await c.Post<bool>("/api/wh/purchase-audit/audit", new { id = io, sceneId = 7, sequence = 1, result = 1 }));
        // One approving audit at the only sequence moves the in-order to status 2.
        Assert.Equal(2, (await Get<JsonElement>(c, $"/api/wh/in-order/get?id={io}")).GetProperty("status").GetInt32());
        Assert.Contains(await c.Post<List<JsonElement>>("/api/wh/workflow-record/list", new { }), w => w.GetProperty("subjectId").GetInt64() == io);
    }

    [Fact]
    public async Task Stock_in_rules_refuse_strangers_bad_ids_and_entered_lines_and_deleting_lines_recounts_plans()
    {
        var c = await Setup();
        // A held record for this test's own checks on the delete route.
        Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, batchNo = "SIN5111-RK-02", materialNameListId = _a, num = 1, type = 3, isHold = 1 }));
        var held = Id("SELECT id FROM wh_in_record WHERE batch_no = 'SIN5111-RK-02'");
        // A client made without a user is refused with D2040 even for an existing record.
        Assert.Equal("D2040", await factory.CreateClient().Refused(HttpMethod.Get, $"{In}deleteinrecordhold?id={held}"));
        Assert.Equal("D2050", await c.Refused(HttpMethod.Get, $"{In}deleteinrecordhold?id=424242"));
        Assert.Equal("D2001", await c.Refused(HttpMethod.Post, In + "updateprinttimes", new[] { 0L }));
        // An unknown id in the print list returns false, whereas id 0 is refused outright.
        Assert.False(await c.Post<bool>(In + "updateprinttimes", new[] { 424242L }));
        // The escaped space makes the batch number blank, which is refused like id 0.
        Assert.Equal("D2001", await c.Refused(HttpMethod.Get, In + "getinrecordsucceed/%20"));
        Assert.Equal("记录不存在", await Message(c, HttpMethod.Post, In + "flows", new { page = 1, size = 10, purchaseDeepenId = 424242 }));
        // Flows by date show the caller's project and the projects granted to the caller.
        var other = factory.User(52, "Oz", 5112);
        var mine = new { page = 1, size = 10, projectId = Project, keyWord = "SIN5111" };
        // Asking for another project's flows without a grant returns an empty page rather than a
        // refusal.
        Assert.Empty((await Read<Paged<JsonElement>>(Send(other, HttpMethod.Get, In + "flows-by-date", mine))).Items);
        ((WarehouseAuthenticator)factory.Services.GetRequiredService<IWarehouseAuthenticator>()).Grant(52, Project);
        // After the grant the same query returns rows from the granted project.
        Assert.NotEmpty((await Read<Paged<JsonElement>>(Send(other, HttpMethod.Get, In + "flows-by-date", mine))).Items);
        // Deleting a received line: refused once it is entered or bought by order; the plan is recounted, and goes with its last line.
        Assert.Equal("D3001", await c.Refused(HttpMethod.Delete, In + "in-record-in/0"));
        Assert.Equal("D1002", await c.Refused(HttpMethod.Delete, In + "in-record-in/424242"));
        // One record is type 3 and the other type 2 with source 5; each is then refused deletion
        // with its own message.
        Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, purchaseDeepenId = 5111901, materialNameListId = _a, num = 1, type = 3 }));
        Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, purchaseDeepenId = 5111902, materialNameListId = _a, num = 1, type = 2, inSource = 5 }));
        Assert.Equal("该明细记录已正式入库，无法删除", await Message(c, HttpMethod.Delete, In + "in-record-in/5111901"));
        Assert.Equal("采购订单明细，无法删除", await Message(c, HttpMethod.Delete, In + "in-record-in/5111902"));
        var (plan, l) = await Plan(c, "SIN5111-P-3", (_a, 4), (_b, 6));
        // Both lines are accepted in full so each has a received record to delete.
        Assert.True(await c.Post<bool>(In + "waitingcheckandacceptnum", Accept(1, plan, (l[0], _a, 4, 4), (l[1], _b, 6, 6))));
        Assert.True(await Read<bool>(Send(c, HttpMethod.Delete, $"{In}in-record-in/{l[0]}")));
        // Deleting A's line leaves one material and a total of 4 + 6 − 4 = 6.
        Assert.Equal((1, 6m), await Get<Batch>(c, $"{In}waitinginbatchdetailbyid?id={plan}") is var b ? (b.MaterialTotalNum, b.TotalNum) : default);
        // The deleted line's check-in records are gone as well.
        Assert.Empty(await Checkins(c, l[0]));
        Assert.True(await Read<bool>(Send(c, HttpMethod.Delete, $"{In}in-record-in/{l[1]}")));
        // With its last line deleted the plan itself is gone, and the detail route answers 204 No
        // Content instead of a body.
        Assert.Equal(HttpStatusCode.NoContent, (await c.GetAsync($"{In}waitinginbatchdetailbyid?id={plan}")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await c.GetAsync("/api/wh/in-order/get?id=424242")).StatusCode);
        // Deleting an unknown in-order is refused with D3005, whereas reading one gives 204.
        Assert.Equal("D3005", await c.Refused(HttpMethod.Delete, "/api/wh/in-order/delete?id=424242"));
    }

    [Fact]
    public async Task Refunds_lower_the_refundable_number_and_stock_and_refuse_too_much()
    {
        var c = await Setup();
        const string Refund = "/api/wh/in-record-refund/";
        // B has stock from the other tests' stock-ins; C has none.
        Assert.True(await c.Post<bool>("/api/wh/material-name-list/set", new { projectId = Project, code = "SIN5111-C", name = "SIN5111 C", unitName = "t", materialTypeId = Id("SELECT id FROM wh_material_type WHERE code = 'SinT5111'") }));
        var none = Id("SELECT id FROM wh_material_name_list WHERE code = 'SIN5111-C'");
        Assert.True(await c.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = none, num = 0, availableNum = 0 }));
        // Both records allow 6 to be refunded; the one for C still carries batch number RF-B, and
        // the variable b below refers to it.
        foreach (var (m, batchNo) in new[] { (_a, "SIN5111-RF-A"), (none, "SIN5111-RF-B") })
            Assert.True(await c.Post<bool>(In + "set", new { projectId = Project, batchNo, materialNameListId = m, num = 6, canRefundNum = 6, type = 3 }));
        var (a, b) = (Id("SELECT id FROM wh_in_record WHERE batch_no = 'SIN5111-RF-A'"), Id("SELECT id FROM wh_in_record WHERE batch_no = 'SIN5111-RF-B'"));
        // A's available number comes from the full summary list, picked out by material id.
        async Task<decimal> Available() => (await c.Post<List<JsonElement>>("/api/wh/real-time-summary/list", new { })).Single(s => s.GetProperty("materialNameListId").GetInt64() == _a).GetProperty("availableNum").GetDecimal();
        async Task<decimal> Refundable(long id) => (await Get<Record>(c, $"{In}get?id={id}")).CanRefundNum;
        var stock = await Available();
        Assert.True(await c.Post<bool>(Refund + "addinrecordrefund", new { id = a, num = 2, remark = "bent" }));
        Assert.True(await c.Post<bool>(Refund + "addinrecordrefund", new { id = a, num = 1, remark = "wet" }));
        // Two refunds of 2 and 1 leave 6 − 3 = 3 refundable and lower A's available stock by 3.
        Assert.Equal((3m, stock - 3), (await Refundable(a), await Available()));
        var refunds = (await c.Post<Paged<JsonElement>>(Refund + "page", new { page = 1, size = 100, inMatNameItemId = _a })).Items.Where(x => x.GetProperty("inRecordId").GetInt64() == a);
        // Each refund records its remark and the id of user 51, returned as a string.
        Assert.Equal([(1m, "wet", "51"), (2m, "bent", "51")], refunds.Select(x => (x.GetProperty("num").GetDecimal(), x.GetProperty("remark").GetString(), x.GetProperty("createUserId").GetString())).Order());
        Assert.Equal(2, (await c.Post<List<JsonElement>>(Refund + "list", new { })).Count(x => x.GetProperty("inRecordId").GetInt64() == a));
        Assert.Empty((await c.Post<Paged<JsonElement>>(Refund + "page", new { page = 1, size = 100, inMatNameItemId = none })).Items); // C's stock-in has no refunds
        // A begin time of tomorrow excludes every refund made today.
        Assert.Empty((await c.Post<Paged<JsonElement>>(Refund + "page", new { page = 1, size = 100, beginTime = DateTime.Today.AddDays(1) })).Items);
        // Refused: more than is left to refund, more than is available, bad keys, unknown records; nothing changes.
        Assert.Equal("InRecordRefund_FailNum", await c.Refused(HttpMethod.Post, Refund + "addinrecordrefund", new { id = a, num = 4 }));
        // C's record still allows 6, but C has no available stock, so even 1 is refused.
        Assert.Equal("InRecordRefund_FailAvailableNum", await c.Refused(HttpMethod.Post, Refund + "addinrecordrefund", new { id = b, num = 1 }));
        Assert.Equal("D9003", await c.Refused(HttpMethod.Post, Refund + "addinrecordrefund", new { id = 0, num = 2 }));
        Assert.Equal("入库记录不存在", await Message(c, HttpMethod.Post, Refund + "addinrecordrefund", new { id = 424242, num = 1 }));
        // The refused requests changed neither refundable number nor A's available stock.
        Assert.Equal((3m, 6m, stock - 3), (await Refundable(a), await Refundable(b), await Available()));
    }

    [Fact]
    public async Task Stock_in_records_in_orders_and_refunds_arrive_by_message()
    {
        var c = await Setup();
        // Messages go through the host's own CAP publisher, so the handlers under test receive
        // them as they would from another system.
        var bus = factory.Services.GetRequiredService<ICapPublisher>();
        // Lists the rows and returns the id of the first whose field matches, or 0 when there is
        // none, so polling can test for presence and absence.
        async Task<long> Find(string url, string field, string value) =>
            (await c.Post<List<JsonElement>>(url, new { })).Where(e => e.GetProperty(field).ToString() == value).Select(e => e.GetProperty("id").GetInt64()).FirstOrDefault();
        Task<long> Record(string no) => Find(In + "list", "batchNo", no);
        Task<long> InOrder(string no) => Find("/api/wh/in-order/list", "orderNo", no);
        Task<long> Refund(string remark) => Find("/api/wh/in-record-refund/list", "remark", remark);
        await bus.PublishAsync("RenneVik.Warehouse.InRecord:Set", new SetInRecordRequest { BatchNo = "SIN5111-MSG", MaterialNameListId = _a, Num = 1, ProjectId = Project });
        await bus.PublishAsync("RenneVik.Warehouse.InOrder:Set", new SetInOrderRequest { OrderNo = "SIN5111-IO-MSG", ProjectId = Project });
        // The refund names a stock-in record id that no test creates, yet it is still stored, as
        // the polling below requires.
        await bus.PublishAsync("RenneVik.Warehouse.InRecordRefund:Set", new SetInRecordRefundRequest { InRecordId = 5111990, Num = 1, Remark = "SIN5111-MSG" });
        // Handlers run asynchronously, so the test polls until all three rows exist.
        await HttpExtensions.Eventually(async () => await Record("SIN5111-MSG") > 0 && await InOrder("SIN5111-IO-MSG") > 0 && await Refund("SIN5111-MSG") > 0);
        // A sync of a known row updates it, of a new row adds it; each publishes its result.
        var order = await InOrder("SIN5111-IO-MSG");
        // With BusinessId set the sync updates that in-order, renaming it while keeping its id;
        // the other two have no BusinessId and add new rows.
        await bus.PublishAsync("RenneVik.Warehouse.InOrder:Sync", new SyncRequest<SetInOrderRequest> { Id = 1, TableName = "io", BusinessId = order, ResultEventId = "Other.System:InOrder5111", Data = new() { OrderNo = "SIN5111-IO-SYNC" } });
        await bus.PublishAsync("RenneVik.Warehouse.InRecord:Sync", new SyncRequest<SetInRecordRequest> { Id = 2, TableName = "ir", ResultEventId = "Other.System:InRecord5111", Data = new() { BatchNo = "SIN5111-SYNC", MaterialNameListId = _b, Num = 2 } });
        await bus.PublishAsync("RenneVik.Warehouse.InRecordRefund:Sync", new SyncRequest<SetInRecordRefundRequest> { Id = 3, TableName = "rf", ResultEventId = "Other.System:InRecordRefund5111", Data = new() { InRecordId = 5111991, Num = 1, Remark = "SIN5111-SYNC" } });
        // Each sync publishes its result under the given ResultEventId, so exactly three rows with
        // those names must appear in CAP's published table.
        await HttpExtensions.Eventually(async () => await InOrder("SIN5111-IO-SYNC") == order && await Record("SIN5111-SYNC") > 0 && await Refund("SIN5111-SYNC") > 0 && factory.Scalar<long>(
            "SELECT COUNT(*) FROM cap.published WHERE \"Name\" IN ('Other.System:InOrder5111', 'Other.System:InRecord5111', 'Other.System:InRecordRefund5111')") == 3);
        // Delete messages carry only the key of the row to remove.
        await bus.PublishAsync("RenneVik.Warehouse.InRecord:Delete", new KeyInRecordRequest { Id = await Record("SIN5111-MSG") });
        await bus.PublishAsync("RenneVik.Warehouse.InOrder:Delete", new KeyInOrderRequest { Id = order });
        await bus.PublishAsync("RenneVik.Warehouse.InRecordRefund:Delete", new KeyInRecordRefundRequest { Id = await Refund("SIN5111-MSG") });
        // The in-order is looked up by its synced name, since the sync renamed it.
        await HttpExtensions.Eventually(async () => await Record("SIN5111-MSG") == 0 && await InOrder("SIN5111-IO-SYNC") == 0 && await Refund("SIN5111-MSG") == 0);
    }
}
