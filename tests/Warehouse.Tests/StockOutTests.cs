/*
 * Drives the warehouse stock-out API over HTTP against a test host and database that all tests
 * share, and checks both the answers and the rows they leave. Helpers first build fixed data: a
 * parent and a child material type, a hammer and gloves with stock and price, and passed
 * requisitions. Rows that belong to other modules go in by raw SQL. Each test then holds items,
 * issues them, returns or lends stock and reads the reports, asserting quantities, FIFO prices and
 * refusals step by step, so the order of calls within a test matters. The final test calls the
 * out-order service directly, inside a hand-built request context.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Client;
using RenneVik.Labor.Abstraction;
using RenneVik.Labor.Response;
using RenneVik.Warehouse.Service;

namespace Warehouse.Tests;

/// <summary>Stock-out (held items, issuing with FIFO prices, out orders, reports), returns to stock, borrowing and tools.</summary>
[Collection(nameof(WarehouseCollection))]
public class StockOutTests(WarehouseFactory factory)
{
    /// <summary>
    /// Each record mirrors only the JSON fields a test reads. Records compare by value, so
    /// Assert.Equal can check whole rows such as ByUser, Order or TradeIn at once.
    /// </summary>
    private record Waiting(long Id);
    private record Out(long Id, long MaterialNameListId, decimal Num, decimal AfterNum, decimal? SinglePrice, decimal TotalPrice, string? TotalPriceCalcRemark,
        int Type, string? BatchNo, decimal? ShouldBackNum, decimal TotalBackNum);
    private record UserItem(long? ObjectId, string? Value, string? Text);
    private record MaterialItems(string? Name, List<UserItem> UserItems);
    private record Taker(string? Name, string TeamId, string? TeamName, List<MaterialItems> MaterialItems);
    private record Day(string Date, List<MaterialItems> MaterialItems);
    private record ByUser(string TakeUserId, string UserName, int MaterialCount);
    private record Stat(long Id, string Name, decimal Num);
    private record Consumption(string MCode, decimal Num, string? UseBy, string? TakeUserName);
    private record Back(long Id, long OutRecordId, decimal Num, decimal AfterNum, string? BackUserName, string? MCode);
    private record Order(long Id, string? OrderNo, long ApplyUserId, int Status, string? Remark, string? InstitutionName);
    private record Borrow(long Id, string? BatchNo, long MaterialNameListId, decimal Num, string? Reason, string? TakeUserName, int IsHandle);
    private record BorrowBack(long Id, long BorrowRecordId, decimal Num, int? IsLoss, decimal LostNum, string? Remark);
    private record Tool(long Id, string Name, string? TakeUserName, string? CheckRecord, string? Phone);
    private record TradeIn(long Id, string LaboratoryName, string? MaterialName, string MaterialTypeName, decimal Num, string? ApplyName);

    /// <summary>
    /// Route prefix for every call; the helpers append the action path to it.
    /// </summary>
    private const string Wh = "/api/wh/";
    /// <summary>
    /// A client acting as user 5151 in project 5110. The getter calls factory.User on each read, so
    /// each test reads it once into a local.
    /// </summary>
    private HttpClient Keeper => factory.User(userId: 5151, name: "keeper", projectId: 5110);
    /// <summary>
    /// Runs a query and reads its single value as a long. Tests use it to find the ids of rows just
    /// made through the API.
    /// </summary>
    private long Id(string sql) => factory.Scalar<long>(sql);
    /// <summary>
    /// Runs SQL for its side effects only and discards the value read back. This is how tests put
    /// in rows of other modules.
    /// </summary>
    private void Sql(string sql) => factory.Scalar<object>(sql);
    /// <summary>
    /// Current on-hand quantity of a material, read from the live summary table. Issuing lowers it
    /// and returns raise it.
    /// </summary>
    private decimal Stock(long material) => factory.Scalar<decimal>($"SELECT num FROM wh_real_time_summary WHERE material_name_list_id = {material}");

    /// <summary>The code of a 400 answer, else its message.</summary>
    private static async Task<string> Refusal(HttpClient c, string url, object body)
    {
        var response = await c.PostAsJsonAsync(Wh + url, body);
        // Every refusal the tests check must come back as 400; any other status fails the test
        // here.
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = await response.Content.ReadFromJsonAsync<JsonElement>();
        // When the body's code is JSON null, the message is used instead, so callers can compare
        // against either a code such as D1002 or a plain message. A body with no code property
        // makes GetProperty throw.
        return error.GetProperty("code").GetString() ?? error.GetProperty("message").GetString()!;
    }

    /// <summary>A parent and a child type, a hammer (child type, 20 in stock at 5) and gloves (parent type, 50 at 2).</summary>
    private async Task<(long Parent, long Child, long M1, long M2)> Materials(HttpClient c, string tag)
    {
        var ids = new List<long>();
        // The parent goes in first with parentId 0; the -1 only selects that branch. The child
        // then points at ids[0], the parent id just read back.
        foreach (var (name, parent) in new[] { ("p", -1), ("c", 0) })
        {
            Assert.True(await c.Post<bool>(Wh + "material-type/add", new { name = $"{tag}-{name}", code = $"{tag}-{name}", parentId = parent < 0 ? 0 : ids[0] }));
            // Names carry the tag, so the lookup by name finds only this test's row.
            ids.Add(Id($"SELECT id FROM wh_material_type WHERE name = '{tag}-{name}'"));
        }
        // The hammer goes under the child type and the gloves under the parent, so a filter by the
        // child type matches only the hammer.
        foreach (var (code, name, type, num, price) in new[] { ("1", "hammer", ids[1], 20, 5), ("2", "gloves", ids[0], 50, 2) })
        {
            Assert.True(await c.Post<bool>(Wh + "material-name-list/set", new { code = $"{tag}-{code}", name = $"{tag} {name}", unitName = "pc", materialTypeId = type }));
            ids.Add(Id($"SELECT id FROM wh_material_name_list WHERE code = '{tag}-{code}'"));
            // ids[^1] is the material just added. The summary sets on-hand and available to the
            // same count, with the unit price that held items show.
            Assert.True(await c.Post<bool>(Wh + "real-time-summary/set", new { materialNameListId = ids[^1], num, availableNum = num, perPrice = price }));
        }
        // ids fills in the order parent, child, hammer, gloves.
        return (ids[0], ids[1], ids[2], ids[3]);
    }

    /// <summary>A requisition in state Passed with its approved quantity.</summary>
    private async Task<long> Requisition(HttpClient c, long material, decimal num, string team, string taker, long takerId)
    {
        // The usage text is unique per material and team, and it is the handle used to find the
        // new row's id.
        var usage = $"outt-{material}-{team}";
        // The month is the current month as an integer yyyyMM. Apply and audit quantities are both
        // num, and waitingoutfinish checks the held quantity against the audited one.
        Assert.True(await c.Post<bool>(Wh + "apply-list/set", new { projectId = 5110, month = int.Parse(DateTime.Now.ToString("yyyyMM")), materialNameListId = material,
            applyNum = num, auditNum = num, applyType = 1, applyState = 2, takeUserId = takerId.ToString(), takeUserName = taker, takeUserTeamId = team, takeUserTeamName = "Team" + team, usage }));
        return Id($"SELECT id FROM wh_apply_list WHERE usage = '{usage}'");
    }

    /// <summary>
    /// Adds a held out record (type 1) for taker 5163 and answers its id; a quantity of 0 is
    /// accepted.
    /// </summary>
    private static Task<long> Hold(HttpClient c, long material, decimal num, string team, string orderNo = "outt-OUT") =>
        c.Post<long>(Wh + "out-record/addtemp", new { materialNameListId = material, num, opType = 1, takeUserId = "5163", takeUserName = "Sun", takeUserTeamId = team, orderNo });
    /// <summary>
    /// Held items of one team, on one page of up to 100; issued items drop out of this list.
    /// </summary>
    private static async Task<List<Out>> Held(HttpClient c, long team) => (await c.Post<Paged<Out>>(Wh + "out-record/gettemplist", new { page = 1, size = 100, takeUserTeamId = team })).Items;
    /// <summary>Issues held items; answers the order number (plain text).</summary>
    private static async Task<string> Issue(HttpClient c, params long[] ids) =>
        await (await c.PostAsJsonAsync(Wh + "out-record/out", new { ids })).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
    /// <summary>
    /// Reads one out record by id; the null-forgiving operator assumes the record exists.
    /// </summary>
    private static async Task<Out> Get(HttpClient c, long id) => (await c.GetFromJsonAsync<Out>($"{Wh}out-record/get?id={id}"))!;
    /// <summary>
    /// An xlsx file is a ZIP package, whose bytes start with PK. Only that prefix is checked, not
    /// the status code.
    /// </summary>
    private static async Task<bool> IsXlsx(HttpClient c, string url, object body) =>
        (await (await c.PostAsJsonAsync(Wh + url, body)).Content.ReadAsByteArrayAsync()) is [(byte)'P', (byte)'K', ..];

    /// <summary>
    /// Follows two passed requisitions from held to issued and then through every report, checking
    /// FIFO pricing on the hammer.
    /// </summary>
    [Fact]
    public async Task Approved_requisitions_are_held_issued_and_reported_over_http()
    {
        var c = Keeper;
        var (_, child, m1, m2) = await Materials(c, "outt-j18");
        // FIFO: the pointer has 2 left at 5, a later stock-in brought 10 at 7.
        Assert.True(await c.Post<bool>(Wh + "real-in-record-pointer/set", new { materialNameListId = m1, inRecordId = 511000, balanceNum = 2, singlePrice = 5 }));
        // A stock-in after the pointer: it supplies the third hammer at 7 once the pointer's 2 at
        // 5 run out.
        Sql($"INSERT INTO wh_in_record(id, material_name_list_id, num, type, single_price, in_date, create_time, modify_time) VALUES (511001, {m1}, 10, 3, 7, now(), now(), now())");
        var a1 = await Requisition(c, m1, 3, "5111", "Zhang", 5161);
        var a2 = await Requisition(c, m2, 10, "5112", "Li", 5162);
        // Lists requisitions by state, narrowed by the test's code prefix. State 2 means passed
        // and waiting, state 5 means fully issued. Newer ones come first, hence a2 before a1.
        var waiting = async (int state) => (await c.Post<Paged<Waiting>>(Wh + "apply-list/waitingoutlist", new { page = 1, size = 10, state, code = "outt-j18" })).Items.Select(w => w.Id);
        Assert.Equal([a2, a1], await waiting(2)); // Passed
        // Holds the first requisition's full 3 hammers through addtemp, which answers the new
        // record's id.
        var r1 = await c.Post<long>(Wh + "out-record/addtemp", new { applyListId = a1, materialNameListId = m1, num = 3, opType = 1, useBy = "floor 2",
            takeUserId = "5161", takeUserName = "Zhang", takeUserTeamId = "5111", takeUserTeamName = "TeamA", orderNo = "outt-OUT-1" });
        // Holds 4 of the 10 approved gloves. This call answers only true, so the record's id is
        // read back from the team's held list below.
        Assert.True(await c.Post<bool>(Wh + "out-record/waitingoutfinish", new { applyListId = a2, materialNameListId = m2, num = 4, opType = 1, useBy = "floor 3", usage = "wear",
            useById = 5, takeUserId = "5162", takeUserName = "Li", takeUserTeamId = "5112", takeUserTeamName = "TeamB", orderNo = "outt-OUT-1" }));
        var held = Assert.Single(await Held(c, 5111));
        Assert.Equal((r1, 17m, 5m, 1, 0m), (held.Id, held.AfterNum, held.SinglePrice, held.Type, held.TotalPrice)); // stock less the held 3; not priced yet
        var r2 = Assert.Single(await Held(c, 5112)).Id;
        // Both records carry order number outt-OUT-1, which the issue call answers as plain text.
        Assert.Equal("outt-OUT-1", await Issue(c, r1, r2));
        Assert.Empty(await Held(c, 5111));
        // Issued records share a batch number, so reading r1's batch returns both; sorting by id
        // fixes their order.
        var issued = (await c.GetFromJsonAsync<List<Out>>($"{Wh}out-record/getoutlistbybatchno/{(await Get(c, r1)).BatchNo}"))!.OrderBy(o => o.Id).ToList();
        Assert.Equal([(r1, 2, 17m), (r2, 2, 0m)], issued.Select(o => (o.Id, o.Type, o.TotalPrice))); // 2*5 + 1*7; the gloves have no stock-in to price them
        Assert.Contains("（2.00*5.00）+（1.00*7.00）", issued[0].TotalPriceCalcRemark);
        // FIFO trace: the 3 hammers take the pointer's 2 at 5 and 1 of the 10 at 7. The pointer
        // now sits on stock-in 511001 with 10 - 1 = 9 left.
        Assert.Equal(9m, factory.Scalar<decimal>($"SELECT balance_num FROM wh_real_in_record_pointer WHERE material_name_list_id = {m1} AND in_record_id = 511001"));
        // On-hand drops by the issued quantities: 20 - 3 = 17 and 50 - 4 = 46.
        Assert.Equal((17m, 46m), (Stock(m1), Stock(m2)));
        Assert.Equal("出库物资不存在", await Refusal(c, "out-record/out", new { ids = new[] { r1 } })); // issued already: not issued again
        // The refused second issue changed neither the stock nor the price.
        Assert.Equal((17m, 17m), (Stock(m1), (await Get(c, r1)).TotalPrice));
        Assert.Empty(await waiting(2));
        Assert.Equal([a2, a1], await waiting(5)); // all issued
        // With key 0, both takers come back, each with one material whose text is the quantity
        // with two decimals.
        var people = await c.Post<List<Taker>>(Wh + "out-record/outrecorditem", new { key = 0, value = new[] { 5111, 5112 } });
        Assert.Equal([("Zhang", "5111", "3.00"), ("Li", "5112", "4.00")], people.OrderBy(p => p.TeamId).Select(p => (p.Name, p.TeamId, p.MaterialItems.Single().UserItems.Single().Text)));
        Assert.Equal([("TeamA", "outt-j18 hammer")], (await c.Post<List<Taker>>(Wh + "out-record/teamoutrecorditem", new { key = child, value = new[] { 5111, 5112 } })).Select(t => (t.Name, t.MaterialItems.Single().Name))); // the child type: the hammer
        // Distribution by day gives a single day here. Each material's value is the team name and
        // its text is the quantity.
        var day = Assert.Single(await c.Post<List<Day>>(Wh + "out-record/distributionrecord", new { teamIds = new[] { "5111", "5112" } }));
        Assert.Equal([("outt-j18 gloves", "TeamB", "4.00"), ("outt-j18 hammer", "TeamA", "3.00")],
            day.MaterialItems.OrderBy(m => m.Name).Select(m => (m.Name, m.UserItems.Single().Value, m.UserItems.Single().Text)));
        // With isLabour the items are per person: ObjectId is the taker id, Value the taker name
        // and Text the team name.
        var byPerson = Assert.Single(await c.Post<List<Day>>(Wh + "out-record/distributionrecord", new { teamIds = new[] { "5111" }, isLabour = true }));
        Assert.Equal((5161L, "Zhang", "TeamA"), byPerson.MaterialItems.Single().UserItems.Select(u => (u.ObjectId, u.Value, u.Text)).Single());
        // One material is counted for the single taker of team 5112.
        Assert.Equal([new ByUser("5162", "Li", 1)], (await c.Post<Paged<ByUser>>(Wh + "out-record/outrecordbytakeuseritem", new { page = 1, size = 10, teamId = "5112" })).Items);
        // Material categories belong to another module: rows put in by SQL.
        Sql($"INSERT INTO material_category(id, pid, status) VALUES (511010, 0, 1), (511011, 511010, 1); UPDATE wh_material_name_list SET material_category_id = CASE id WHEN {m1} THEN 511011 ELSE 511010 END WHERE id IN ({m1}, {m2})");
        // Team stats for this month, filtered to child category 511011 (the hammer's category
        // after the update), return the hammer's out record with its 3.
        Assert.Equal([new Stat(r1, "outt-j18 hammer", 3m)], (await c.Post<Paged<Stat>>(Wh + "out-record/teammaterialstat", new { page = 1, size = 10, teamId = "5111", filterMonth = DateTime.Now, materialCategoryId = 511011 })).Items);
        Assert.Equal(2, (await c.Post<Paged<Out>>(Wh + "out-record/page", new { page = 1, size = 10, materialCategoryId = 511010, keyWord = "outt-j18" })).Total); // the parent category takes in its child
        // Filtering by the child material type finds only the hammer's record.
        Assert.Equal([r1], (await c.Post<Paged<Out>>(Wh + "out-record/page", new { page = 1, size = 10, materialTypeId = child })).Items.Select(o => o.Id));
        // Consumption detail for team 5112 gives the material code, quantity, place of use and
        // taker.
        Assert.Equal([new Consumption("outt-j18-2", 4m, "floor 3", "Li")], (await c.Post<Paged<Consumption>>(Wh + "out-record/teamconsumptiondetail", new { page = 1, size = 10, takeUserTeamId = "5112" })).Items);
        // Both exports must answer a spreadsheet for the same filters as the pages.
        Assert.True(await IsXlsx(c, "out-record/export", new { page = 1, size = 10, keyWord = "outt-j18" }));
        Assert.True(await IsXlsx(c, "out-record/exportteamconsumptiondetail", new { takeUserTeamId = "5112" }));
    }

    /// <summary>
    /// Checks refusals on hold, issue and delete, soft delete and restore, and FIFO pricing when
    /// stock-ins run out or fall short.
    /// </summary>
    [Fact]
    public async Task Holding_issuing_and_deleting_follow_the_rules()
    {
        var c = Keeper;
        var (_, _, m1, m2) = await Materials(c, "outt-r18");
        var a = await Requisition(c, m1, 3, "5114", "Zhao", 5164);
        // These refusals are checked before anything is held, and the team's held list is still
        // empty after them.
        Assert.Equal("出库物资记录不存在", await Refusal(c, "out-record/addtemp", new { materialNameListId = 98765432, num = 1 }));
        Assert.Equal("物料申领记录不存在", await Refusal(c, "out-record/waitingoutfinish", new { applyListId = 98765432, materialNameListId = m1, num = 1 }));
        // 3 were approved, so 4 is refused.
        Assert.Equal("出库数量不能大于审批数量", await Refusal(c, "out-record/waitingoutfinish", new { applyListId = a, materialNameListId = m1, num = 4, takeUserTeamId = "5114" }));
        Assert.Empty(await Held(c, 5114));
        Assert.True(await c.Post<bool>(Wh + "out-record/waitingoutfinish", new { applyListId = a, materialNameListId = m1, num = 3, takeUserTeamId = "5114", orderNo = "outt-OUT-2" })); // equal is allowed
        var r = Assert.Single(await Held(c, 5114)).Id;
        // Delete takes key as the record id and value as the deleted flag. Key 0 and an unknown id
        // give different codes.
        Assert.Equal("D1002", await Refusal(c, "out-record/delete", new { key = 0, value = true }));
        Assert.Equal("D1005", await Refusal(c, "out-record/delete", new { key = 98765432, value = true }));
        // value true hides the held record from the held list; value false brings it back.
        Assert.True(await c.Post<bool>(Wh + "out-record/delete", new { key = r, value = true }));
        Assert.Empty(await Held(c, 5114));
        Assert.True(await c.Post<bool>(Wh + "out-record/delete", new { key = r, value = false })); // restored
        Assert.Single(await Held(c, 5114));
        // An empty id list gets the same refusal as ids that match no issuable record.
        Assert.Equal("出库物资不存在", await Refusal(c, "out-record/out", new { ids = Array.Empty<long>() }));
        // Holding 0 is accepted; only issuing it is refused.
        var zero = await Hold(c, m2, 0, "5115");
        Assert.Equal("出库物资不存在", await Refusal(c, "out-record/out", new { ids = new[] { zero } })); // nothing of a positive quantity
        // FIFO: the pointer's 3 at 4 are used up exactly (it moves on to the next stock-in); the gloves' only stock-in
        // covers 2 of 5 at 3, the 3 short are priced at its price.
        Assert.True(await c.Post<bool>(Wh + "real-in-record-pointer/set", new { materialNameListId = m1, inRecordId = 511002, balanceNum = 3, singlePrice = 4 }));
        // Stock-ins: 6 hammers at 6 behind the pointer, and 2 gloves at 3 as the gloves' only
        // stock-in.
        Sql($"INSERT INTO wh_in_record(id, material_name_list_id, num, type, single_price, in_date, create_time, modify_time) VALUES (511003, {m1}, 6, 3, 6, now(), now(), now()), (511004, {m2}, 2, 3, 3, now(), now(), now())");
        // Same order number as r, so both records issue under outt-OUT-2.
        var s = await Hold(c, m2, 5, "5115", orderNo: "outt-OUT-2");
        Assert.Equal("outt-OUT-2", await Issue(c, r, s));
        // Worked prices: the hammers cost 3 * 4 = 12, all from the pointer. The gloves cost 2 * 3
        // + 3 * 3 = 15, with the short part priced at the stock-in's price.
        Assert.Equal((12m, 15m), ((await Get(c, r)).TotalPrice, (await Get(c, s)).TotalPrice));
        Assert.Contains("库存不足部分", (await Get(c, s)).TotalPriceCalcRemark);
        // Hammer entries are written as in_record_id:balance and glove entries as balance alone,
        // ordered by material id. The hammer pointer is on 511003 with all 6 left; the gloves
        // pointer is at 2 - 5 = -3.
        Assert.Equal("511003:6.00 -3.00", factory.Scalar<string>($"SELECT string_agg(CASE material_name_list_id WHEN {m1} THEN in_record_id || ':' ELSE '' END || balance_num, ' ' ORDER BY material_name_list_id) " +
            $"FROM wh_real_in_record_pointer WHERE material_name_list_id IN ({m1}, {m2})")); // the hammer's pointer moved on; the gloves' is new, in deficit
        // Once issued, a record can no longer be marked deleted.
        Assert.Equal("非暂存状态的出库记录无法删除!", await Refusal(c, "out-record/delete", new { key = r, value = true }));
        Assert.True(await c.Post<bool>(Wh + "out-record/delete", new { key = r, value = false })); // already so: no check
    }

    /// <summary>
    /// Creates and updates out orders, then pages them for the same user with and without an
    /// auditor role.
    /// </summary>
    [Fact]
    public async Task Out_orders_are_set_read_and_paged_for_auditors_by_role()
    {
        var c = Keeper;
        // Two orders by different applicants, one in status 1 and one in status 2.
        Assert.True(await c.Post<bool>(Wh + "out-order/set", new { orderNo = "outt-O1", applyUserId = 5161, applyUserName = "Zhang", status = 1 }));
        Assert.True(await c.Post<bool>(Wh + "out-order/set", new { orderNo = "outt-O2", applyUserId = 5162, applyUserName = "Li", status = 2, institutionName = "P" }));
        // The page sees every order in the shared database, so this keeps only this test's orders
        // by prefix and sorts their numbers.
        var mine = async (HttpClient client, object body) => (await client.Post<Paged<Order>>(Wh + "out-order/page", body)).Items.Where(o => o.OrderNo?.StartsWith("outt-O") == true).Select(o => o.OrderNo).Order().ToList();
        // Finds O2's id in the unpaged list.
        var o2 = (await c.Post<List<Order>>(Wh + "out-order/list", new { })).Single(o => o.OrderNo == "outt-O2").Id;
        // Sends a status and an applicant that differ from the stored ones, to show which fields
        // an update writes.
        Assert.True(await c.Post<bool>(Wh + "out-order/set", new { id = o2, orderNo = "outt-O2A", remark = "changed", status = 3, applyUserId = 99 }));
        var read = (await c.GetFromJsonAsync<Order>($"{Wh}out-order/get?id={o2}"))!;
        Assert.Equal(new Order(o2, "outt-O2A", 5162, 2, "changed", "P"), read); // an update writes number, names and remark only
        Assert.Equal(["outt-O2A"], await mine(c, new { page = 1, size = 1000 })); // not an auditor: nothing pending
        // Creates a role in scene 5, then makes the keeper (user 5151) its auditor in project
        // 5110. After that, the page also shows the status 1 order.
        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = 5, name = "outt-r9", sequence = 9 }));
        var role = Id("SELECT id FROM wh_audit_roles WHERE name = 'outt-r9'");
        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { personnelId = 5151, name = "keeper", roleId = role, sceneId = 5, projectId = 5110 }));
        Assert.Equal(["outt-O1", "outt-O2A"], await mine(c, new { page = 1, size = 1000 }));
        // A second client for the same user, with the X-Role header set to technician.
        var technician = factory.User(userId: 5151, name: "keeper", projectId: 5110);
        technician.DefaultRequestHeaders.Add("X-Role", "technician");
        Assert.Equal(["outt-O2A"], await mine(technician, new { page = 1, size = 1000 })); // a technician sees pending orders only as first or second auditor
        // Filtering by applicant 5161 leaves only O1.
        Assert.Equal(["outt-O1"], await mine(c, new { page = 1, size = 1000, applyUserId = 5161 }));
        // A creation range wholly in the past excludes the orders made during the test.
        Assert.Empty(await mine(c, new { page = 1, size = 1000, createRange = new[] { "2020-01-01", "2021-01-01" } }));
    }

    /// <summary>
    /// Returns issued hammers one record at a time and by taker, checks refusals and rollback, then
    /// spreads a split return over locations.
    /// </summary>
    [Fact]
    public async Task Issued_stock_is_returned_over_http()
    {
        var c = Keeper;
        var (_, _, m1, m2) = await Materials(c, "outt-j19");
        // Two holds for taker 5163, older 3 and newer 5. Issuing them lowers the hammer stock to
        // 20 - 8 = 12.
        var older = await Hold(c, m1, 3, "5113");
        var newer = await Hold(c, m1, 5, "5113");
        Assert.Equal("outt-OUT", await Issue(c, older, newer));
        // Returns 1 of the older 3, so stock goes to 12 + 1 = 13.
        Assert.True(await c.Post<bool>(Wh + "out-record-back/addback", new { outRecordId = older, num = 1, backUserId = "5163", backUserName = "Sun", remark = "outt unused" }));
        // A new hold for the team owes back what the latest issue still has out, at most its own quantity.
        Assert.Equal(5m, (await Get(c, await Hold(c, m1, 7, "5113"))).ShouldBackNum);
        Assert.True(await c.Post<bool>(Wh + "out-record-back/addbackbyapplyuser", new { applyUserId = 5163, materialNameListId = m1, num = 6 })); // newest first: 5, then 1
        // The older record now has 1 + 1 = 2 back and the newer all 5. The new hold of 7 was never
        // issued, so nothing is returned from it.
        Assert.Equal((2m, 5m), ((await Get(c, older)).TotalBackNum, (await Get(c, newer)).TotalBackNum));
        // This month's return rows for codes with the test's tag, sorted by id.
        var backs = (await c.Post<Paged<Back>>(Wh + "out-record-back/page", new { page = 1, size = 10, mCode = "outt-j19", month = DateTime.Now })).Items.OrderBy(b => b.Id);
        // AfterNum traces the stock: 13, then 13 + 5 = 18, then 18 + 1 = 19. The by-taker returns
        // are booked under the acting user's name.
        Assert.Equal([(older, 1m, 13m, "Sun"), (newer, 5m, 18m, "keeper"), (older, 1m, 19m, "keeper")], backs.Select(b => (b.OutRecordId, b.Num, b.AfterNum, b.BackUserName)));
        Assert.Equal((19m, 19m), (Stock(m1), factory.Scalar<decimal>($"SELECT available_num FROM wh_real_time_summary WHERE material_name_list_id = {m1}"))); // issued stock leaves available stock too
        // The unpaged list holds all three return rows of the two records.
        Assert.Equal(3, (await c.Post<List<Back>>(Wh + "out-record-back/list", new { })).Count(b => b.OutRecordId == older || b.OutRecordId == newer));
        // Single-record refusals: zero quantity, unknown record, more than the newer record's 5
        // issued, and the older record's 2 back plus 2 more against its 3.
        Assert.Equal("SYSTEM_PARAM_NOT_VALID", await Refusal(c, "out-record-back/addback", new { outRecordId = older, num = 0 }));
        Assert.Equal("出库记录不存在", await Refusal(c, "out-record-back/addback", new { outRecordId = 98765432, num = 1 }));
        Assert.Equal("退库数量不能大于出库数量", await Refusal(c, "out-record-back/addback", new { outRecordId = newer, num = 6 }));
        Assert.Equal("退库失败，累计退库数量不能大于出库数量", await Refusal(c, "out-record-back/addback", new { outRecordId = older, num = 2 }));
        // By-taker refusals: taker id 0, a taker with no issued record, and 2 asked while only the
        // older record's last 1 is still out.
        Assert.Equal("SYSTEM_PARAM_NOT_VALID", await Refusal(c, "out-record-back/addbackbyapplyuser", new { applyUserId = 0, materialNameListId = m1, num = 1 }));
        Assert.Equal("出库记录不存在", await Refusal(c, "out-record-back/addbackbyapplyuser", new { applyUserId = 98765432, materialNameListId = m1, num = 1 }));
        Assert.StartsWith("退库失败，可退库数量不足。还需退库数量: 1", await Refusal(c, "out-record-back/addbackbyapplyuser", new { applyUserId = 5163, materialNameListId = m1, num = 2 }));
        Assert.Equal(2m, (await Get(c, older)).TotalBackNum); // the part already returned was rolled back
        // Locations given for a return split over two issues are shared out in order, not repeated in each part.
        Assert.Equal("outt-OUT", await Issue(c, await Hold(c, m2, 3, "5113"), await Hold(c, m2, 5, "5113")));
        // The return of 8 takes the newer 5 first, then the older 3. The given locations are used
        // in order, 5 to 511901 and then 3 to 511902.
        Assert.True(await c.Post<bool>(Wh + "out-record-back/addbackbyapplyuser", new { applyUserId = 5163, materialNameListId = m2, num = 8, locationDesc = "[{\"id\":511901,\"num\":5},{\"id\":511902,\"num\":3}]" }));
        // Gloves stock per location, sorted by location id.
        Assert.Equal("511901:5.00 511902:3.00", factory.Scalar<string>($"SELECT string_agg(location_id || ':' || num, ' ' ORDER BY location_id) FROM wh_real_time_location WHERE material_id = {m2}"));
    }

    /// <summary>
    /// Covers borrow records and their returns, who holds which tool, and trade-ins of old for new.
    /// </summary>
    [Fact]
    public async Task Borrowing_tool_holders_and_trade_ins_over_http()
    {
        var c = Keeper;
        var (_, child, m1, m2) = await Materials(c, "outt-j21");
        // Two borrows with different batch numbers; only the first names a taker.
        Assert.True(await c.Post<bool>(Wh + "borrow-record/set", new { batchNo = "outt-B1", materialNameListId = m1, num = 1, afterNum = 19, type = 1, reason = "site", takeUserId = "5161", takeUserName = "Zhang" }));
        Assert.True(await c.Post<bool>(Wh + "borrow-record/set", new { batchNo = "outt-B2", materialNameListId = m2, num = 2, afterNum = 48, type = 1, reason = "site" }));
        // This test's borrows, found by batch prefix and sorted so that b1 comes first.
        var borrows = async () => (await c.Post<Paged<Borrow>>(Wh + "borrow-record/page", new { page = 1, size = 1000 })).Items.Where(b => b.BatchNo?.StartsWith("outt-B") == true).OrderBy(b => b.BatchNo).ToList();
        var b1 = (await borrows())[0].Id;
        // The update omits the material id and the taker. The read below shows material id 0 and
        // the taker name kept.
        Assert.True(await c.Post<bool>(Wh + "borrow-record/set", new { id = b1, reason = "moved", num = 1, isHandle = 1 }));
        Assert.Equal([new Borrow(b1, "outt-B1", 0, 1, "moved", "Zhang", 1), (await borrows())[1]], await borrows()); // an update keeps nulls, writes zeros
        // Two returns of b1: one of 1, and one of 0 marked lost with 1 lost.
        Assert.True(await c.Post<bool>(Wh + "borrow-record-back/set", new { borrowRecordId = b1, num = 1, afterNum = 20, backUserId = "5161", remark = "ok" }));
        Assert.True(await c.Post<bool>(Wh + "borrow-record-back/set", new { borrowRecordId = b1, num = 0, afterNum = 20, remark = "lost", isLoss = 1, lostNum = 1 }));
        var backs = (await c.Post<Paged<BorrowBack>>(Wh + "borrow-record-back/page", new { page = 1, size = 1000 })).Items.Where(b => b.BorrowRecordId == b1).OrderBy(b => b.Id);
        // The first return sent no loss flag and reads back as null.
        Assert.Equal([("ok", 1m, (int?)null), ("lost", 0m, 1)], backs.Select(b => (b.Remark, b.Num, b.IsLoss)));
        // Tools out with their holders: one returned to store (sent in) is left out; safety checks come from another module.
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m1, num = 1, type = 2, takeUserId = "5161", takeUserName = "Zhang", isTool = 1, firstOutDate = "2026-01-02", useCount = 2 }));
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m2, num = 2, type = 2, takeUserId = "5162", takeUserName = "Li", isTool = 1, firstOutDate = "2026-01-03" }));
        // Marked as sent back in, so whohastool leaves this record out.
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m1, num = 5, type = 2, takeUserId = "5163", isTool = 1, isSendIn = 1 }));
        ((PersonnelService)factory.Services.GetRequiredService<IPersonnelService>()).Set(new PersonnelKeyItemResponse { PersonnelId = 5161, Name = "Zhang", Phone = "555-0161" });
        // Tool holders for a given filter body; each keyword prefix picks out one material.
        var tools = async (object body) => (await c.Post<Paged<Tool>>(Wh + "out-record/whohastool", body)).Items;
        // Ids of the hammer's and the gloves' tool records, used as out_record_id in the safety
        // checks below.
        var (hammer, gloves) = ((await tools(new { page = 1, size = 10, keywords = "outt-j21 h" })).Single().Id, (await tools(new { page = 1, size = 10, keywords = "outt-j21 g" })).Single().Id);
        Sql($"INSERT INTO material_safety_check(id, out_record_id, check_date, conclusion_text) VALUES (511020, {hammer}, '2026-01-05', ' passed '), (511021, {gloves}, '2026-01-06', 'x')");
        // CheckRecord joins the check date and the conclusion with #, and the hammer's padded
        // conclusion comes back trimmed inside parentheses. Only taker 5161, who was put into the
        // personnel service, has a phone.
        Assert.Equal([("outt-j21 gloves", "Li", "2026-01-06#空", (string?)null), ("outt-j21 hammer", "Zhang", "2026-01-05#(passed)", "555-0161")],
            (await tools(new { page = 1, size = 10, keywords = "outt-j21" })).Select(t => (t.Name, t.TakeUserName, t.CheckRecord, t.Phone))); // latest first-out date first
        // Type filter: only the hammer is under the child type.
        Assert.Equal([hammer], (await tools(new { page = 1, size = 10, materialTypeId = child })).Select(t => t.Id));
        // Trade-ins (old for new): laboratories and the old stock-in's type and repair flag are put in by SQL.
        var (a1, a2) = (await Requisition(c, m1, 1, "5116", "Zhang", 5161), await Requisition(c, m2, 1, "5117", "Li", 5162));
        // Two laboratories; the trade-in out records below point at them by id.
        Sql($"INSERT INTO laboratory(id, name) VALUES (511021, 'outt lab A'), (511022, 'outt lab B')");
        // Old stock-ins: the hammer's is marked as a repair and the gloves' is not.
        Sql($"INSERT INTO wh_in_record(id, material_name_list_id, num, type, is_repair, material_type_id, apply_name, in_date, create_time, modify_time) VALUES " +
            $"(511021, {m1}, 1, 3, 1, {child}, 'Zhang', now(), now(), now()), (511022, {m2}, 1, 4, 0, {child}, 'Li', now(), now(), now())");
        // Gives both requisitions the child type and a new-material name, which the trade-in page
        // reports.
        Sql($"UPDATE wh_apply_list SET material_type_id = {child}, material_name = 'outt new' WHERE id IN ({a1}, {a2})");
        // Each trade-in ties a requisition, a laboratory and an old stock-in. The gloves' trade-in
        // is set twice, and the second is also marked as traded out.
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m1, num = 1, type = 2, applyListId = a1, laboratoryId = 511021, isTradeIn = 1, changeOldInstockId = 511021, changeOldNum = 1 }));
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m2, num = 1, type = 2, applyListId = a2, laboratoryId = 511022, isTradeIn = 1, changeOldInstockId = 511022, changeOldNum = 2 }));
        Assert.True(await c.Post<bool>(Wh + "out-record/set", new { materialNameListId = m2, num = 1, type = 2, applyListId = a2, laboratoryId = 511022, isTradeIn = 1, isTradeOut = 1, changeOldInstockId = 511022, changeOldNum = 2 }));
        var trades = async (object body) => (await c.Post<Paged<TradeIn>>(Wh + "out-record/gettradeinpage", body)).Items;
        // Lab A: the id is taken from the answer itself, and the rest is checked. The rest is the
        // lab name, the new name, the child type's name, the old quantity 1 and the applicant from
        // the old stock-in.
        Assert.Equal([new TradeIn((await trades(new { laboratoryId = 511021 }))[0].Id, "outt lab A", "outt new", "outt-j21-c", 1m, "Zhang")], await trades(new { laboratoryId = 511021 }));
        Assert.Equal([("outt lab B", 2m, "Li")], (await trades(new { laboratoryId = 511022 })).Select(t => (t.LaboratoryName, t.Num, t.ApplyName))); // the traded-out one is left out
        // Repair filter: lab B's old stock-in is not a repair.
        Assert.Empty(await trades(new { laboratoryId = 511022, isRepair = true }));
        // By child type, both kept trade-ins count and the traded-out one does not.
        Assert.Equal(2, (await trades(new { materialTypeId = child })).Count);
        Assert.True(await IsXlsx(c, "out-record/exporttradeinpage", new { page = 1, size = 10 }));
    }

    /// <summary>
    /// Creates out orders for another module's outbound records through IOutOrderService, one order
    /// per taker, and carries their audit steps over as workflow records.
    /// </summary>
    [Fact]
    public async Task Another_module_gets_one_out_order_per_taker_with_its_requisitions_audit_steps()
    {
        const long project = 5120;
        // A client for project 5120, used only to set up roles, auditors and audit steps.
        var c = factory.User(projectId: project);
        ((ProjectClient)factory.Services.GetRequiredService<IProjectClient>()).Set(project, "outt project", "site");
        // Two audit roles in scene 5, with sequences 1 and 2 and auditors 5121 and 5122.
        foreach (var seq in new[] { 1, 2 })
        {
            Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = 5, sequence = seq, name = $"outt-s{seq}" }));
            var role = Id($"SELECT id FROM wh_audit_roles WHERE scene_id = 5 AND sequence = {seq}");
            Assert.True(await c.Post<bool>(Wh + "auditors/set", new { personnelId = 5120 + seq, name = $"outt-a{seq}", roleId = role, sceneId = 5, projectId = project }));
        }
        // The requisition module's rows: takers 5221 (two requisitions, passed at both steps), 5222 (passed at step 1),
        // 5223 and 5224 (never audited).
        Sql("INSERT INTO apply_info(id, create_by, project_id) VALUES (512101, 5221, 5120), (512102, 5221, 5120), (512201, 5222, 5120), (512301, 5223, 5120), (512401, 5224, 5120)");
        // One outbound record per requisition; these ids key the service's answer.
        Sql("INSERT INTO outbound_record(id, apply_id) VALUES (512111, 512101), (512112, 512102), (512211, 512201), (512311, 512301), (512411, 512401)");
        // Passed audit steps keyed by requisition id: both steps for 512101 and 512102, and step 1
        // for 512201.
        foreach (var (apply, seq) in new[] { (512101, 1), (512101, 2), (512102, 1), (512102, 2), (512201, 1) })
            Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = project, sceneId = 5, subjectId = apply, sequence = seq, auditorId = 5120 + seq, auditResult = 1 }));
        // Step count before the calls, so the test can show afterwards that none were added.
        var steps = Id("SELECT count(*) FROM wh_audit_process");

        // Called as another module calls it: through IOutOrderService, inside a request of user 7 of the project.
        using var scope = factory.Services.CreateScope();
        // A made-up request whose services come from the scope, so the service and anything it
        // resolves per request share one scope.
        var request = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        (request.Request.Headers["X-User-Id"], request.Request.Headers["X-Project-Id"]) = ("7", project.ToString());
        // The accessor is set from root services and cleared after the calls, so later code does
        // not read this request.
        var accessor = factory.Services.GetRequiredService<IHttpContextAccessor>();
        accessor.HttpContext = request;
        // Resolved from the same scope as the request.
        var service = scope.ServiceProvider.GetRequiredService<IOutOrderService>();
        // The input is requisition ids. The answer is keyed by outbound record id, and each entry
        // holds the new order's id and number.
        var map = (await service.AddWithRecordIdAsync([512101, 512102, 512201, 512301]))!;
        // An empty input gives null.
        Assert.Null(await service.AddWithRecordIdAsync([]));
        var alone = (await service.AddWithRecordIdAsync([512401]))!; // no audit step at all: no workflow record to write
        accessor.HttpContext = null;

        // Reads a taker's order as "id number status". For taker 5221, both map entries must match
        // this same single order.
        string Order(long taker) => factory.Scalar<string>($"SELECT id || ' ' || order_no || ' ' || status FROM wh_out_order WHERE apply_user_id = {taker}");
        string Answer(RenneVik.Request.KeyValue<long, string> order, int status) => $"{order.Key} {order.Value} {status}";
        Assert.Equal([Order(5221), Order(5221), Order(5222), Order(5223), Order(5224)],
            [Answer(map[512111], 2), Answer(map[512112], 2), Answer(map[512211], 0), Answer(map[512311], 0), Answer(alone[512411], 0)]); // 5221's is Configured
        // Four orders for four takers: the two records of 5221 share one order.
        Assert.Equal(4, Id("SELECT count(*) FROM wh_out_order WHERE apply_user_id IN (5221, 5222, 5223, 5224)"));
        // Workflow record statuses of one order, sorted and joined with commas, or empty when
        // there are none.
        string Records(long order) => factory.Scalar<string>($"SELECT coalesce(string_agg(status::text, ',' ORDER BY status), '') FROM wh_workflow_record WHERE subject_type = 6 AND subject_id = {order}");
        // Taker 5221's order has five records, 5222's has one and 5223's has none.
        Assert.Equal(["1,1,1,1,2", "1", ""], [Records(map[512111].Key), Records(map[512211].Key), Records(map[512311].Key)]);
        Assert.Equal(steps, Id("SELECT count(*) FROM wh_audit_process")); // the steps are not written again
    }
}
