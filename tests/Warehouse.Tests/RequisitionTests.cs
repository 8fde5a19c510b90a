/*
 * Exercises the requisition endpoints end to end over HTTP and through CAP messages, against the
 * shared warehouse test host and its database. Each test first builds its own materials, with or
 * without a stock summary, and then files requisitions through the helpers. It then reads back the
 * observable effects: the available and locked stock, the per-requisition locks, the state of each
 * requisition, the logged process steps, the recorded notifications and the refusal codes.
 * Database rows are read or written directly with SQL wherever no route exposes or sets the data.
 * Material codes get a per-test prefix so that tests sharing the fixture filter out one another's
 * rows.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Message.Client;

namespace Warehouse.Tests;

/// <summary>Requisitions (apply lists): filing by person/team/single/batch, corrections, withdrawal, renewal, taking, and their messages.</summary>
[Collection(nameof(WarehouseCollection))]
public class RequisitionTests(WarehouseFactory factory)
{
    /// <summary>
    /// Only the requisition columns the tests compare are bound. ApplyState and ApplyType stay
    /// plain ints, matching the numeric states asserted below (0, 1, 3, 6, 9, 10 and types 1 and
    /// 2).
    /// </summary>
    private record Apply(long Id, long MaterialNameListId, decimal ApplyNum, int ApplyType, int ApplyState, string? Usage, string? UseBy,
        string? TakeUserId, string? TakeUserName, string? TakeUserTeamId, string? TakeUserTeamName, bool IsCollect, string? WarehouseAuditUserId, int ApplyClicked);
    private record Person(long UserId, string UserName, decimal ApplyNum);
    private record Team(long TeamId, string TeamName, decimal ApplyNum);
    /// <summary>
    /// The detail splits a requisition's recipients into people and teams. The last test relies on
    /// both lists being built from the same apply-object rows.
    /// </summary>
    private record Detail(long Id, int ApplyState, bool IsCollect, List<Person> UserApplies, List<Team> TeamApplies);
    private record Row(long Id, string Code, int ApplyType, int ApplyState, decimal ApplyNum, string TypeName);
    private record Stock(long MaterialNameListId, decimal AvailableNum, decimal LockNum);
    private record Lock(long OriginId, int EventType, decimal Num);
    private record Obj(long Id, long ApplyListId, decimal ApplyNum, long UserId, long TeamId, string? TeamName);
    private record Step(long ApplyListId, int ApplyState, string? Result, string? Remark);
    private record Num(decimal ApplyNum);

    /// <summary>
    /// Used as the project id and also as the default signed-in user id. Sent filters notifications
    /// by this project.
    /// </summary>
    private const long Project = 5104;
    private const string Url = "/api/wh/apply-list/";
    /// <summary>
    /// Runs a scalar query against the test database. Sql reuses it and discards the result, so
    /// inserts and updates go through the same call.
    /// </summary>
    private long Id(string sql) => factory.Scalar<long>(sql);
    private void Sql(string sql) => factory.Scalar<object>(sql);
    /// <summary>
    /// Polls until the count query returns at least one row, for effects that message handlers
    /// produce asynchronously.
    /// </summary>
    private Task Seen(string sql) => HttpExtensions.Eventually(() => Task.FromResult(Id(sql) >= 1));

    /// <summary>
    /// The team headers become the taker's team on every requisition this client files, which the
    /// first test checks as "77" and "Crew".
    /// </summary>
    private HttpClient Client(long userId = 5104)
    {
        var client = factory.User(userId, "Ann", Project);
        client.DefaultRequestHeaders.Add("X-Team-Id", "77");
        client.DefaultRequestHeaders.Add("X-Team-Name", "Crew");
        return client;
    }

    /// <summary>A material (named code + " name", of its own type) with <paramref name="stock"/> available in its real-time summary.</summary>
    private async Task<long> Material(HttpClient client, string code, decimal? stock)
    {
        // Each material gets its own type, looked up afterwards by name, because the add route
        // returns only a bool and not the new id.
        Assert.True(await client.Post<bool>("/api/wh/material-type/add", new { name = code + "-T", code = code + "-T", parentId = 0 }));
        var type = Id($"SELECT id FROM wh_material_type WHERE name = '{code}-T'");
        Assert.True(await client.Post<bool>("/api/wh/material-name-list/set", new { projectId = Project, code, name = code + " name", unitName = "pc", materialTypeId = type }));
        var id = Id($"SELECT id FROM wh_material_name_list WHERE code = '{code}'");
        // A null stock writes no real-time summary at all. That is how later tests produce the
        // missing-stock refusal, which differs from a summary with zero stock.
        if (stock != null) Assert.True(await client.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = id, num = stock, availableNum = stock }));
        return id;
    }

    /// <summary>Files one requisition (to collect) per quantity, then answers all of the material's requisitions, oldest first.</summary>
    private static async Task<List<Apply>> Filed(HttpClient client, long material, params decimal[] nums)
    {
        // The page is read once after all filings and filtered to this material. Ordering by id
        // puts the requisitions in filing order, so callers can index them as [0], [1] and so on.
        // With no quantities the method only reads.
        foreach (var num in nums) Assert.True(await client.Post<bool>(Url + "addapply", new { materialNameListId = material, applyNum = num, isCollect = true }));
        return (await client.Post<Paged<Apply>>(Url + "page", new { page = 1, size = 1000 })).Items.Where(a => a.MaterialNameListId == material).OrderBy(a => a.Id).ToList();
    }
    /// <summary>
    /// Filing with autoStartAudit leaves the requisition in state 1 instead of 0, as the tests that
    /// compare states show.
    /// </summary>
    private static Task<bool> Audited(HttpClient client, long material, decimal num) =>
        client.Post<bool>(Url + "addapply", new { materialNameListId = material, applyNum = num, autoStartAudit = true, isCollect = true });
    /// <summary>
    /// Single throws unless the material has exactly one summary row. The is-var pattern always
    /// matches, so default is never returned. The result is (available, locked).
    /// </summary>
    private static async Task<(decimal, decimal)> StockOf(HttpClient client, long material) => (await client.Post<Paged<Stock>>("/api/wh/real-time-summary/page",
        new { page = 1, size = 1000 })).Items.Single(s => s.MaterialNameListId == material) is var s ? (s.AvailableNum, s.LockNum) : default;
    /// <summary>
    /// Locks are matched to a requisition by OriginId. Event type 11 is the requisition's own lock,
    /// and event type 12 is the batch lock the withdrawal test adds.
    /// </summary>
    private static async Task<List<Lock>> Locks(HttpClient client, long apply) =>
        (await client.Post<Paged<Lock>>("/api/wh/lock-realtime/page", new { page = 1, size = 1000 })).Items.Where(l => l.OriginId == apply).ToList();
    private static async Task<List<Step>> Steps(HttpClient client, long apply) =>
        (await client.Post<List<Step>>("/api/wh/apply-list-process/list", new { })).Where(s => s.ApplyListId == apply).ToList();
    private static async Task<Detail> DetailOf(HttpClient client, long apply) => (await client.GetFromJsonAsync<Detail>($"{Url}getdetail?id={apply}"))!;
    /// <summary>
    /// Only the success status is checked. A rejected requisition returns its locked quantity to
    /// available stock and moves to state 3, as the refusal test shows.
    /// </summary>
    private static async Task Reject(HttpClient client, long id) =>
        Assert.True((await client.PostAsJsonAsync(Url + "reject-audit", new { id, auditNum = 1, remark = "too many" })).IsSuccessStatusCode);
    /// <summary>
    /// The registered notification client is cast to the test implementation so its recorded sends
    /// can be inspected. Filtering by type and project leaves out other tests' notifications.
    /// </summary>
    private List<RenneVik.Message.Request.SendTypeNotificationRequest> Sent(int type) =>
        ((NotificationClient)factory.Services.GetRequiredService<INotificationClient>()).Sent.Where(n => n.Type == type && n.ProjectId == Project).ToList();

    /// <summary>
    /// Every refusal must come back as 400. The error's code is preferred, and the message is used
    /// only when code is null, which is why some expected values are codes and others are Chinese
    /// texts.
    /// </summary>
    private static async Task<string> Refusal(HttpClient client, string url, object? body)
    {
        var response = await client.PostAsJsonAsync(url, body);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = await response.Content.ReadFromJsonAsync<JsonElement>();
        return error.GetProperty("code").GetString() ?? error.GetProperty("message").GetString()!;
    }

    /// <summary>The warehouse auditor of requisitions, and one auditor of audit scene 5 (requisitions) in the project.</summary>
    private async Task Auditors(HttpClient client)
    {
        // Makes one audit role with one auditor for scene 5. That auditor's personnel id is the
        // recipient the audit-start notification test looks for.
        Assert.True(await client.Post<bool>("/api/wh/audit-roles/set", new { sceneId = 5, sequence = 1, name = "AplKeeper" }));
        var role = Id("SELECT id FROM wh_audit_roles WHERE name = 'AplKeeper'");
        Assert.True(await client.Post<bool>("/api/wh/auditors/set", new { personnelId = 510401, name = "Kim", roleId = role, sceneId = 5, projectId = Project }));
        // Registers the warehouse auditor of requisitions. A collect filed with an audit gets this
        // person as WarehouseAuditUserId, while a purchase gets none.
        Assert.True(await client.Post<bool>("/api/wh/apply-auditor/set", new { projectId = Project, sequence = 1, personName = "Wu", personId = "510402" }));
    }

    [Fact]
    public async Task Requisitions_by_person_and_team_are_filed_and_listed_by_state()
    {
        var client = Client();
        // Bolt starts at 10 and nut at 5. Each later collect moves its quantity from available to
        // locked.
        var (bolt, nut) = (await Material(client, "APL1-BOLT", 10), await Material(client, "APL1-NUT", 5));
        Assert.True(await client.Post<bool>(Url + "applybyperson", new object[] {
            new { materialNameListId = bolt, applyNum = 3, applyObjects = new[] { new { userId = 501, userName = "Bo", applyNum = 2 }, new { userId = 502, userName = "Cy", applyNum = 1 } } },
            new { materialNameListId = nut, applyNum = 8, applyObjects = new[] { new { userId = 501, userName = "Bo", applyNum = 8 } } } }));
        Assert.True(await client.Post<bool>(Url + "applybyteam", new object[] {
            new { materialNameListId = nut, applyNum = 2, applyObjects = new[] { new { teamId = 88, teamName = "Red", applyNum = 2, userId = 5, userName = "stray" } } },
            new { materialNameListId = bolt, applyNum = 1, applyObjects = new[] { new { teamId = 89, teamName = "Blue", applyNum = 1 } } } }));
        // Stock that covers the quantity makes a collect (1) that locks it; otherwise a purchase (2) that locks nothing.
        var rows = (await client.Post<Paged<Row>>(Url + "getapplylistbystate", new { page = 1, size = 10, state = 0, code = "APL1-" })).Items;
        // The rows come newest first: the team batch (bolt 1, nut 2) is listed before the person
        // batch (nut 8, bolt 3). So rows[1] is the team requisition for nut.
        Assert.Equal([("APL1-BOLT", 1, 1m), ("APL1-NUT", 1, 2m), ("APL1-NUT", 2, 8m), ("APL1-BOLT", 1, 3m)], rows.Select(r => (r.Code, r.ApplyType, r.ApplyNum)));
        Assert.Equal(2, (await client.Post<Paged<Row>>(Url + "queryallnew", new { page = 1, size = 10, materialName = "APL1-NUT name" })).Total);
        // Bolt locks 3 + 1 = 4, leaving 6 of 10. Nut locks only the 2-piece collect, leaving 3 of
        // 5, because the 8-piece requisition became a purchase.
        Assert.Equal(((6m, 4m), (3m, 2m)), (await StockOf(client, bolt), await StockOf(client, nut)));

        // The person requisition for 3 bolts is the oldest one for bolt, so it sorts first here.
        var first = (await Filed(client, bolt))[0];
        Assert.Equal(("5104", "Ann", "77", "Crew", true), (first.TakeUserId, first.TakeUserName, first.TakeUserTeamId, first.TakeUserTeamName, first.IsCollect));
        Assert.Equal([(11, 3m)], (await Locks(client, first.Id)).Select(l => (l.EventType, l.Num)));
        var objects = (await client.Post<List<Obj>>("/api/wh/apply-object/list", new { })).Where(o => o.ApplyListId == first.Id || o.ApplyListId == rows[1].Id);
        // A team requisition drops the user of its objects.
        Assert.Equal([(501L, 0L, 2m), (502L, 0L, 1m), (0L, 88L, 2m)], objects.OrderBy(o => o.Id).Select(o => (o.UserId, o.TeamId, o.ApplyNum)));
        Assert.Equal((0, true), await DetailOf(client, first.Id) is var d ? (d.ApplyState, d.IsCollect) : default);
        // The detail and the recipient list name the people, or the team, the requisition was filed for.
        Assert.Equal([new Person(501, "Bo", 2), new Person(502, "Cy", 1)], d.UserApplies.OrderBy(p => p.UserId));
        Assert.Equal([new Team(88, "Red", 2)], (await DetailOf(client, rows[1].Id)).TeamApplies);
        // With value true, the recipient items are the people, here 1 and 2 pieces. The
        // collect-object test shows that false selects the teams.
        Assert.Equal([1m, 2m], (await client.Post<List<Num>>(Url + "applyobjectitems", new { key = first.Id, value = true })).Select(n => n.ApplyNum).Order());
    }

    [Fact]
    public async Task Single_and_batch_requisitions_are_added_and_audits_notify_auditors_or_buyers()
    {
        var client = Client();
        await Auditors(client);
        // Nut has only 1 in stock, so the batch's 4-piece nut line cannot be covered.
        var (bolt, nut) = (await Material(client, "APL2-BOLT", 10), await Material(client, "APL2-NUT", 1));
        Assert.True(await client.Post<bool>(Url + "addapply", new { materialNameListId = bolt, applyNum = 2, usage = "floor", useBy = "B1", hopeArriveTime = "2030-01-02T00:00:00" }));
        Assert.True(await Audited(client, bolt, 1));
        // The batch carries no usage or use-by, which the next assertions see as nulls on its bolt
        // row.
        Assert.True(await client.Post<bool>(Url + "batchaddapply", new[] { new { materialNameListId = bolt, applyNum = 3 }, new { materialNameListId = nut, applyNum = 4 } }));
        var applies = await Filed(client, bolt);
        Assert.Equal([(2m, 0, "floor", "B1"), (1m, 1, null, null), (3m, 0, null, null)], applies.Select(a => (a.ApplyNum, a.ApplyState, a.Usage, a.UseBy)));
        Assert.False(string.IsNullOrEmpty(applies[1].WarehouseAuditUserId)); // the warehouse auditor of requisitions
        // Bolt locks 2 + 1 + 3 = 6 of 10, whether the requisition was filed singly, with an audit,
        // or in a batch.
        Assert.Equal((4m, 6m), await StockOf(client, bolt));
        Assert.Equal(2, (await Filed(client, nut)).Single().ApplyType); // 4 over 1 in stock: a purchase
        // Starting the audit notifies the first auditors of scene 5 in the project.
        Assert.Contains(Sent(5003), n => n.UserId == 510401 && n.Query["id"] == applies[1].Id.ToString());

        // A purchase skips the warehouse auditor: its audit files a purchase need and tells the buyer (no route sets buyers yet).
        Sql("INSERT INTO wh_buyer_auditor (id, project_id, sequence, person_name, person_id) VALUES (5104001, 5104, 1, 'Pat', '510403') ON CONFLICT DO NOTHING");
        // 6 exceeds nut's 1 in stock, so this audited filing is another purchase.
        Assert.True(await Audited(client, nut, 6));
        var purchase = (await Filed(client, nut)).Last();
        Assert.Equal((2, 1, null), (purchase.ApplyType, purchase.ApplyState, purchase.WarehouseAuditUserId));
        var need = Id($"SELECT id FROM wh_purchase_deepen WHERE apply_list_id = {purchase.Id} AND purchase_num = 6"); // no route reads purchase needs yet
        Assert.Contains(Sent(3001001), n => n.Params["Url"].EndsWith($"purchaseDeepen?id={need}"));
    }

    [Fact]
    public async Task Filing_refuses_bad_requests_and_rolls_a_failed_batch_back()
    {
        var client = Client();
        var (bolt, bare) = (await Material(client, "APL3-BOLT", 4), await Material(client, "APL3-BARE", null));
        Assert.Equal("D0000", await Refusal(client, Url + "applybyperson", new[] { new { materialNameListId = bolt, applyNum = 1, applyObjects = new[] { new { userId = 1, userName = "" } } } }));
        Assert.Equal("D0000", await Refusal(client, Url + "applybyteam", new[] { new { materialNameListId = bolt, applyNum = 1, applyObjects = new[] { new { teamId = 0, teamName = "Red" } } } }));
        Assert.Equal("D0000", await Refusal(client, Url + "addapply", new { materialNameListId = 0, applyNum = 1 }));
        // An empty batch is refused with the same generic code as a bad single item.
        Assert.Equal("D0000", await Refusal(client, Url + "batchaddapply", Array.Empty<object>()));
        // The bare material has no stock summary, so even a 1-piece requisition is refused.
        Assert.Equal("物资库存记录不存在", await Refusal(client, Url + "addapply", new { materialNameListId = bare, applyNum = 1 }));
        // The second item fails, so the unit of work drops the first one too.
        Assert.Equal("物资库存记录不存在", await Refusal(client, Url + "batchaddapply", new[] { new { materialNameListId = bolt, applyNum = 1 }, new { materialNameListId = bare, applyNum = 1 } }));
        // Both checks confirm the rollback: there is no bolt requisition, and the bolt stock is
        // still the 4 available and 0 locked it started with.
        Assert.Empty(await Filed(client, bolt));
        Assert.Equal((4m, 0m), await StockOf(client, bolt));
    }

    [Fact]
    public async Task Quantity_and_usage_are_corrected_and_move_the_locked_stock()
    {
        var client = Client();
        var bolt = await Material(client, "APL4-BOLT", 10);
        // Filing 3 and 1 from 10 leaves 6 available and 4 locked before the corrections.
        var applies = await Filed(client, bolt, 3, 1);
        Assert.True(await client.Post<bool>(Url + "applynum", new { key = applies[0].Id, value = 5 }));
        Assert.True(await client.Post<bool>(Url + "applynum", new { key = applies[1].Id, value = 2 }));
        // Leading and trailing spaces are trimmed, so the stored usage is "wall".
        Assert.True(await client.Post<bool>(Url + "usage", new { key = applies[0].Id, value = "  wall " }));
        Assert.True(await client.Post<bool>(Url + "usage", new { key = applies[1].Id, value = "roof" }));
        Assert.Equal([(5m, "wall"), (2m, "roof")], (await Filed(client, bolt)).Select(a => (a.ApplyNum, a.Usage)));
        // After raising 3 to 5 and 1 to 2, the locks total 7, leaving 3 of 10. The first
        // requisition's single lock follows its new quantity instead of gaining a second one.
        Assert.Equal((3m, 7m), await StockOf(client, bolt));
        Assert.Equal([5m], (await Locks(client, applies[0].Id)).Select(l => l.Num));
    }

    [Fact]
    public async Task Corrections_check_keys_quantities_stock_and_state()
    {
        var client = Client();
        var (bolt, nut) = (await Material(client, "APL5-BOLT", 4), await Material(client, "APL5-NUT", 1));
        // Bolt: 3 of 4 locked, 1 available. Nut: 5 over 1 in stock, so a purchase.
        var (apply, purchase) = ((await Filed(client, bolt, 3)).Single(), (await Filed(client, nut, 5)).Single());
        Assert.Equal("Data02", await Refusal(client, Url + "applynum", new { key = 0, value = 1 }));
        Assert.Equal("申领数量必须大于零", await Refusal(client, Url + "applynum", new { key = apply.Id, value = 0 }));
        Assert.Equal("Data06", await Refusal(client, Url + "applynum", new { key = 5104999, value = 1 }));
        // Raising 3 to 5 needs 2 more, but only 1 is available.
        Assert.Equal("剩余库存不够，请重新填写数量！", await Refusal(client, Url + "applynum", new { key = apply.Id, value = 5 }));
        // Shrinking returns the difference; a purchase changes no stock.
        Assert.True(await client.Post<bool>(Url + "applynum", new { key = apply.Id, value = 1 }));
        Assert.True(await client.Post<bool>(Url + "applynum", new { key = purchase.Id, value = 9 }));
        // Bolt drops from 3 to 1 locked, so 2 return to available (1 + 2 = 3). The nut purchase is
        // raised to 9 while nut stock stays at 1 and 0.
        Assert.Equal(((3m, 1m), (1m, 0m), 9m), (await StockOf(client, bolt), await StockOf(client, nut), (await Filed(client, nut)).Single().ApplyNum));
        // Once taken, only an unchanged quantity is accepted.
        Assert.True(await client.Post<bool>(Url + "takeconfirm", new { applyId = apply.Id }));
        // The quantity is already 1, so this correction changes nothing and passes even after
        // taking.
        Assert.True(await client.Post<bool>(Url + "applynum", new { key = apply.Id, value = 1 }));
        Assert.Equal("页面数据已过期，请刷新页面后重试！", await Refusal(client, Url + "applynum", new { key = apply.Id, value = 2 }));
        Assert.Equal("Data02", await Refusal(client, Url + "usage", new { key = 0, value = "x" }));
        Assert.Equal("Data06", await Refusal(client, Url + "usage", new { key = 5104999, value = "x" }));
    }

    [Fact]
    public async Task Withdrawal_unlocks_the_stock_and_batch_withdrawal_returns_it()
    {
        var client = Client();
        var bolt = await Material(client, "APL6-BOLT", 10);
        // Filing 4 and 3 from 10 leaves 3 available and 7 locked.
        var (withdrawn, batched) = await Filed(client, bolt, 4, 3) is var a ? (a[0], a[1]) : default;
        Assert.True(await client.Post<bool>(Url + "withdraw", new { id = withdrawn.Id, remark = "not needed" }));
        // A withdrawn requisition is in state 10 and has no locks left.
        Assert.Equal((10, 0), ((await DetailOf(client, withdrawn.Id)).ApplyState, (await Locks(client, withdrawn.Id)).Count));
        Assert.Contains((10, "撤销申领(Withdraw Apply)", "not needed"), (await Steps(client, withdrawn.Id)).Select(s => (s.ApplyState, s.Result, s.Remark)));
        Assert.Equal((7m, 3m), await StockOf(client, bolt));
        // A batch withdrawal returns the quantity and drops the batch locks (event 12), but keeps the requisition and its own lock.
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { eventType = 12, originId = batched.Id, materialNameListId = bolt, num = 3 }));
        // The batch withdrawal posts an empty body. The id travels in the route.
        Assert.True(await client.Post<bool>($"{Url}batch-withdraw/{batched.Id}", new { }));
        // The 3 pieces batch-withdrawn return to available stock, together with the 4 from the
        // withdrawal: 3 + 4 + 3 = 10, with 0 locked.
        Assert.Equal((10m, 0m), await StockOf(client, bolt));
        // The event-11 lock remains even though the summary shows nothing locked, and the
        // requisition stays in state 0.
        Assert.Equal((11, 0), ((await Locks(client, batched.Id)).Single().EventType, (await DetailOf(client, batched.Id)).ApplyState));
    }

    [Fact]
    public async Task A_rejected_requisition_is_renewed_with_its_stock_relocked_and_then_taken()
    {
        var client = Client();
        await Auditors(client);
        var bolt = await Material(client, "APL7-BOLT", 10);
        // This one starts its audit, so it is logged in state 1 before it is rejected.
        Assert.True(await Audited(client, bolt, 1));
        var (audited, plain) = await Filed(client, bolt, 2) is var a ? (a[0], a[1]) : default;
        await Reject(client, plain.Id);
        await Reject(client, audited.Id);
        // Both rejections return their 1 + 2 pieces, so the stock is back to 10 available and 0
        // locked.
        Assert.Equal((10m, 0m), await StockOf(client, bolt));
        // Renewal returns to the newest filing state logged (new, or in review once an audit started).
        Assert.True(await client.Post<bool>(Url + "renew", new { id = plain.Id, applyNum = 3, usage = "roof", remark = "again" }));
        Assert.True(await client.Post<bool>(Url + "renew", new { id = audited.Id }));
        // The audited requisition keeps quantity 1 and returns to state 1. The plain one takes the
        // new quantity 3 and usage and returns to state 0.
        Assert.Equal([(1m, 1, null), (3m, 0, "roof")], (await Filed(client, bolt)).Select(a => (a.ApplyNum, a.ApplyState, a.Usage)));
        // The renewals lock 1 + 3 = 4 again, leaving 6 of 10.
        Assert.Equal((6m, 4m), await StockOf(client, bolt));
        Assert.Equal([3m], (await Locks(client, plain.Id)).Select(l => l.Num));
        Assert.Contains((0, "again"), (await Steps(client, plain.Id)).Select(s => (s.ApplyState, s.Remark)));
        Assert.True(await client.Post<bool>(Url + "takeconfirm", new { applyId = plain.Id, remark = "got it" }));
        Assert.True(await client.Post<bool>(Url + "takeconfirm", new { applyId = audited.Id }));
        // Taking moves both requisitions to state 6, whatever state they were renewed into.
        Assert.All(await Filed(client, bolt), a => Assert.Equal(6, a.ApplyState));
    }

    [Fact]
    public async Task A_plan_change_locks_the_new_quantity_and_closes_the_task_card()
    {
        var client = Client();
        // The task id in this header matches the card_id written below, which ties the request to
        // the card requisition.
        client.DefaultRequestHeaders.Add("X-CBP-Task-Id", "5104010");
        var bolt = await Material(client, "APLR-BOLT", 10);
        var (apply, card) = await Filed(client, bolt, 2, 1) is var a ? (a[0], a[1]) : default;
        // This adds a temporary out-record of 1 for the first requisition. Its returned id is
        // expected later as the entity of a purchase-need row.
        var held = await client.Post<long>("/api/wh/out-record/addtemp", new { applyListId = apply.Id, materialNameListId = bolt, num = 1, opType = 1 });
        // No route binds a requisition to a CBP task (the task platform does).
        Sql($"UPDATE wh_apply_list SET card_id = 5104010, is_process = true WHERE id = {card.Id}");
        // The plan change raises the first requisition from 2 to 3.
        Assert.True(await client.Post<bool>(Url + "renew-plan", new { id = apply.Id, applyCount = 3, materialId = bolt }));
        // With 3 and 1 locked, 4 of 10 are locked and 6 available.
        Assert.Equal((3m, (4m, 6m)), ((await Filed(client, bolt))[0].ApplyNum, await StockOf(client, bolt)));
        // The card requisition is no longer in process after the change.
        Assert.False(factory.Scalar<bool>($"SELECT is_process FROM wh_apply_list WHERE id = {card.Id}"));
        Assert.Equal(1, Id($"SELECT COUNT(*) FROM wh_purchase_deepen WHERE key_id = {apply.Id} AND entity_id = {held}"));
    }

    [Fact]
    public async Task Withdrawal_and_renewal_refuse_strangers_unknown_ids_and_wrong_states()
    {
        // Three callers are used: the owner, an unauthenticated client, and a different user
        // (5105) who did not file the requisitions.
        var (client, anonymous, stranger) = (Client(), factory.CreateClient(), Client(5105));
        var (bolt, bare) = (await Material(client, "APL8-BOLT", 3), await Material(client, "APL8-BARE", null));
        // Stock 3 covers 1 + 2, so both are collects locking all 3. The 20-piece one is a
        // purchase.
        var (apply, other, purchase) = await Filed(client, bolt, 1, 2, 20) is var a ? (a[0], a[1], a[2]) : default; // the last one a purchase
        foreach (var (url, codes) in new[] { ("withdraw", new[] { "no_login_information", "missing_application_ID", "data_does_not_exist", "non_user_application" }),
                     ("renew", new[] { "C0014_Unable_to_obtain_user_information", "C0015_Not_Null", "CS0005_Invalid_Application_for_Collection", "C0016_Application_Not_Assigned" }) })
        {
            // For each route the checks run in order: no login, id 0, unknown id, then a user who
            // is not the requester. Each case expects its own code.
            Assert.Equal(codes[0], await Refusal(anonymous, Url + url, new { id = apply.Id }));
            Assert.Equal(codes[1], await Refusal(client, Url + url, new { id = 0 }));
            Assert.Equal(codes[2], await Refusal(client, Url + url, new { id = 5104999 }));
            Assert.Equal(codes[3], await Refusal(stranger, Url + url, new { id = apply.Id }));
        }
        // A requisition still in state 0 cannot be renewed.
        Assert.Equal("C0123_No_Valid_Options", await Refusal(client, Url + "renew", new { id = apply.Id })); // neither rejected nor issued
        Assert.True(await client.Post<bool>(Url + "withdraw", new { id = apply.Id }));
        // A withdrawn requisition cannot be withdrawn again.
        Assert.Equal("latest_state", await Refusal(client, Url + "withdraw", new { id = apply.Id }));
        Sql($"INSERT INTO wh_purchase_deepen (id, apply_list_id, material_name_list_id, status) VALUES (5104002, {purchase.Id}, {bolt}, 2)");
        Assert.Equal("latest_state", await Refusal(client, Url + "withdraw", new { id = purchase.Id })); // its purchase need is in approval
        // Renewal checks the stock for the new quantity; taking needs a requisition.
        await Reject(client, other.Id);
        // After the withdrawal returns 1 and the rejection returns 2, 3 pieces are available,
        // which is less than the 4 asked for.
        Assert.Equal("可用数量不足", await Refusal(client, Url + "renew", new { id = other.Id, applyNum = 4 }));
        // The failed renewal leaves the requisition rejected (state 3) with its old quantity of 2.
        Assert.Equal((3, 2m), (await Filed(client, bolt))[1] is var kept ? (kept.ApplyState, kept.ApplyNum) : default);
        Assert.Equal("W2035", await Refusal(client, Url + "takeconfirm", new { applyId = 5104999 }));
        // A batch withdrawal of a collect whose material has no stock summary fails.
        Assert.True(await client.Post<bool>(Url + "set", new { materialNameListId = bare, applyNum = 2, applyType = 1, projectId = Project }));
        // This route returns false instead of a refusal status.
        Assert.False(await client.Post<bool>($"{Url}batch-withdraw/{(await Filed(client, bare)).Single().Id}", new { }));
    }

    [Fact]
    public async Task Collect_objects_are_listed_and_a_stocked_in_purchase_is_applied_for_when_clicked()
    {
        var client = Client();
        await Auditors(client);
        var bolt = await Material(client, "APL9-BOLT", 5);
        var (apply, purchase) = await Filed(client, bolt, 3, 8) is var a ? (a[0], a[1]) : default; // the second one a purchase
        // typeId 2 adds a person recipient and typeId 1 adds a team, as the detail read next
        // shows.
        Assert.True(await client.Post<bool>("/api/wh/apply-object/set", new { applyListId = apply.Id, typeId = 2, collectId = "601", collectName = "Dee", applyNum = 2 }));
        Assert.True(await client.Post<bool>("/api/wh/apply-object/set", new { applyListId = apply.Id, typeId = 1, collectId = "88", collectName = "Red", applyNum = 1 }));
        var detail = await DetailOf(client, apply.Id);
        Assert.Equal((new Person(601, "Dee", 2), new Team(88, "Red", 1)), (Assert.Single(detail.UserApplies), Assert.Single(detail.TeamApplies)));
        // Here value true selects the person quantities (2) and false the team quantities (1).
        Assert.Equal([2m], (await client.Post<List<Num>>(Url + "applyobjectitems", new { key = apply.Id, value = true })).Select(n => n.ApplyNum));
        Assert.Equal([1m], (await client.Post<List<Num>>(Url + "applyobjectitems", new { key = apply.Id, value = false })).Select(n => n.ApplyNum));

        // A click is refused on id 0, on an unknown id, and on a purchase whose goods have not yet
        // been stocked in.
        Assert.Equal("D0000", await Refusal(client, Url + "markapplyclicked", new { id = 0 }));
        Assert.Equal("W2015", await Refusal(client, Url + "markapplyclicked", new { id = 5104999 }));
        Assert.Equal("申请未入库，不能执行该操作！", await Refusal(client, Url + "markapplyclicked", new { id = purchase.Id }));
        // Its purchase line's goods go into stock, so it is stocked in (9): a click files a requisition of the purchased quantity and starts its audit.
        Assert.True(await client.Post<bool>("/api/wh/purchase-deepen/set", new { projectId = Project, applyListId = purchase.Id, materialNameListId = bolt, purchaseNum = 2, realPurchaseNum = 2 }));
        var line = Id($"SELECT id FROM wh_purchase_deepen WHERE apply_list_id = {purchase.Id}");
        Assert.True(await client.Post<bool>("/api/wh/in-record/set", new { projectId = Project, batchNo = "APL9-RK", purchaseDeepenId = line, materialNameListId = bolt, num = 2, type = 3, isHold = 1 }));
        (await client.PostAsJsonAsync("/api/wh/in-record/addinrecordin", new { inRecordIds = new[] { Id($"SELECT id FROM wh_in_record WHERE purchase_deepen_id = {line}") } })).EnsureSuccessStatusCode();
        // Stocking in the line's goods moves the purchase requisition to state 9.
        Assert.Equal(9, (await Filed(client, bolt))[1].ApplyState);
        Assert.True(await client.Post<bool>(Url + "markapplyclicked", new { id = purchase.Id }));
        var applies = await Filed(client, bolt);
        // The click marks the purchase with ApplyClicked 1 and adds a third requisition for bolt.
        Assert.Equal((1, 3), (applies[1].ApplyClicked, applies.Count));
        Assert.Equal((2m, 1, 1), (applies[2].ApplyNum, applies[2].ApplyType, applies[2].ApplyState));
        // The locked stock grows from 3 to 5, the earlier 3 plus the new requisition's 2.
        Assert.Equal((2m, 5m), await StockOf(client, bolt));
    }

    private record WaitingInfo(string CodeName);
    private record Waiting(decimal Num, WaitingInfo MaterialInfo);
    private record Usage(long MaterialId, decimal Quantity);

    [Fact]
    public async Task Waiting_items_and_this_months_usage_are_read_from_the_requisition_modules_tables()
    {
        var client = Client();
        // These routes are GET requests that carry a JSON body, so the request is built by hand
        // instead of using GetFromJsonAsync.
        async Task<T> Read<T>(string url, object body) =>
            (await (await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, Url + url) { Content = JsonContent.Create(body) })).Content.ReadFromJsonAsync<T>())!;
        // The third waiting item belongs to project 1, so the project-scoped pages must leave it
        // out.
        Sql("INSERT INTO waiting_material_info (id, code_name, model, \"unique\") VALUES (5104501, 'APL-W rebar', 'HRB400', 'U1'), (5104502, 'APL-W cement', 'P42.5', 'U2');" +
            $"INSERT INTO waiting_apply_item (id, project_id, compound_id, material_info_id, apply_person_notify_id, position, num, is_create, is_check) VALUES (5104511, {Project}, 1, 5104501, 0, 'pier', 5, false, false), (5104512, {Project}, 2, 5104502, 0, 'deck', 2, false, false), (5104513, 1, 3, 5104501, 0, 'other', 9, false, false)");
        // Only this project's two waiting items appear, ordered here by name.
        Assert.Equal(["APL-W cement", "APL-W rebar"], (await Read<Paged<Waiting>>("waiting-apply-item-by-page", new { page = 1, pageSize = 10 })).Items.Select(w => w.MaterialInfo.CodeName).Order());
        Assert.Equal([2m], (await Read<Paged<Waiting>>("waiting-apply-item-by-page", new { page = 1, pageSize = 10, keyWords = "cement" })).Items.Select(w => w.Num));
        // This month's detail and borrow tables: 3 + 2 of one material, 4 borrowed and 1 returned of another.
        Sql($"INSERT INTO wh_apply_list (id, project_id, material_name_list_id, apply_state, create_time) VALUES (5104521, {Project}, 5104531, 1, now()), (5104522, {Project}, 5104532, 1, now());" +
            $"INSERT INTO apply_detail_{DateTime.Now:yyyyMM} (id, apply_list_id, apply_num) VALUES (5104541, 5104521, 3), (5104542, 5104521, 2);" +
            $"INSERT INTO apply_borrow_{DateTime.Now:yyyyMM} (id, apply_list_id, apply_num, return_num) VALUES (5104543, 5104522, 4, 1)");
        // The date range spans yesterday to tomorrow, so the rows created with now() and the
        // current month's tables fall inside it.
        var usage = await Read<List<Usage>>("by-page-material-apply-list-stat", new { projectId = Project, startDate = DateTime.Today.AddDays(-1), endDate = DateTime.Today.AddDays(1) });
        // One material sums 3 + 2 = 5 from the detail table. The other counts 4 borrowed minus 1
        // returned = 3. Ids above 5104530 keep out other usage.
        Assert.Equal([new Usage(5104531, 5), new Usage(5104532, 3)], usage.Where(u => u.MaterialId > 5104530).OrderBy(u => u.MaterialId));
    }

    [Fact]
    public async Task Requisitions_and_their_objects_arrive_by_message()
    {
        // These messages are published through the host's own CAP publisher, so its subscribers
        // handle them asynchronously.
        var (client, cap) = (Client(), factory.Services.GetRequiredService<ICapPublisher>());
        // Material 5104800 has no material row. Requisitions created by message are still listed
        // under its id.
        async Task<Apply?> Find() => (await Filed(client, 5104800)).FirstOrDefault();
        await cap.PublishAsync("RenneVik.Warehouse.ApplyList:Set", new { MaterialNameListId = 5104800, ApplyNum = 6, ApplyType = 1, ProjectId = Project, TakeUserId = "5104" });
        // Handlers run asynchronously, so every effect is polled for instead of read once.
        await HttpExtensions.Eventually(async () => await Find() != null);
        var id = (await Find())!.Id;
        await cap.PublishAsync("RenneVik.Warehouse.ApplyList:Sync", new { Id = 1, TableName = "apply", BusinessId = id, ResultEventId = "Apl.Test:ApplySynced",
            Data = new { MaterialNameListId = 5104800, ApplyNum = 7, ApplyType = 1, TakeUserId = "5104" } });
        await HttpExtensions.Eventually(async () => (await Find())?.ApplyNum == 7);
        // The result event named in the sync message is published carrying the synced BusinessId.
        await Seen($"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = 'Apl.Test:ApplySynced' AND \"Content\" LIKE '%\"BusinessId\":{id},%'");
        // A withdrawal by message has no signed-in user, so the requisition's own check refuses it.
        await cap.PublishAsync("RenneVik.Warehouse.ApplyList:Withdraw", new { Id = id });
        await Seen("SELECT COUNT(*) FROM cap.received WHERE \"Name\" = 'RenneVik.Warehouse.ApplyList:Withdraw' AND \"Content\" LIKE '%no_login_information%'");
        // The refused withdrawal leaves the requisition in state 0.
        Assert.Equal(0, (await Find())!.ApplyState);

        async Task<Obj?> Object() => (await client.Post<List<Obj>>("/api/wh/apply-object/list", new { })).FirstOrDefault(o => o.ApplyListId == id);
        // The object is attached to the message-created requisition as a team recipient.
        await cap.PublishAsync("RenneVik.Warehouse.ApplyObject:Set", new { ApplyListId = id, TeamId = 90, TeamName = "Green", ApplyNum = 2 });
        await HttpExtensions.Eventually(async () => await Object() != null);
        var objectId = (await Object())!.Id;
        await cap.PublishAsync("RenneVik.Warehouse.ApplyObject:Sync", new { Id = 2, TableName = "object", BusinessId = objectId, ResultEventId = "Apl.Test:ObjectSynced",
            Data = new { ApplyListId = id, TeamId = 90, ApplyNum = 5 } });
        await HttpExtensions.Eventually(async () => (await Object())?.ApplyNum == 5);
        Assert.Equal("Green", (await Object())!.TeamName); // a missing name keeps the stored one
        await Seen($"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = 'Apl.Test:ObjectSynced' AND \"Content\" LIKE '%\"BusinessId\":{objectId},%'");
        // Deleting the object before the requisition lets each deletion be observed on its own.
        await cap.PublishAsync("RenneVik.Warehouse.ApplyObject:Delete", new { Id = objectId });
        await HttpExtensions.Eventually(async () => await Object() == null);
        await cap.PublishAsync("RenneVik.Warehouse.ApplyList:Delete", new { Id = id });
        await HttpExtensions.Eventually(async () => await Find() == null);
        // A deleted requisition's detail comes back as 204 No Content instead of an error status.
        Assert.Equal(HttpStatusCode.NoContent, (await client.GetAsync($"{Url}getdetail?id={id}")).StatusCode);
    }
}
