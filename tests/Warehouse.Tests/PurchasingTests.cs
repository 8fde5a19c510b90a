/*
 * Drives purchasing end to end. Requisitions become requirements (deepen records), which are
 * deepened with a price and provider. Plans are then compiled from requirements and audited
 * through a configured audit scene, and orders with audited lines go through a second scene. A
 * final test shows that order rows also arrive as CAP messages. All tests share one project, and
 * Setup builds the materials, stock rows, buyer and provider once per run, keeping their ids in
 * static fields, so each test calls Setup first. Each test tags its requirements with its own
 * usage text so Deepens can pick them out of the shared table.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Client;
using RenneVik.Enums;
using RenneVik.Message.Client;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace Warehouse.Tests;

/// <summary>Purchasing: requirements and deepening (J12), plans and their audit (J13), orders and their audit (J14).</summary>
[Collection(nameof(WarehouseCollection))]
public class PurchasingTests(WarehouseFactory factory)
{
    /// <summary>
    /// Project id given to every client and to every record these tests create.
    /// </summary>
    private const long Project = 5109;
    /// <summary>
    /// Route prefixes ending in a slash, so that an action name can be appended to them directly.
    /// </summary>
    private const string Deepen_ = "/api/wh/purchase-deepen/", Batch = "/api/wh/purchase-batch/", Audit_ = "/api/wh/purchase-audit/", Order_ = "/api/wh/purchase-order/";
    /// <summary>
    /// Static because xUnit builds a new instance for each test. A non-zero _a marks that Setup has
    /// already run.
    /// </summary>
    private static long _a, _b, _c, _provider;

    /// <summary>
    /// Status values seen in these tests: 1 when a requirement is raised or handed back from a
    /// rejected plan, 5 after Ordered or a withdrawal, 2 once it is in a plan, and 3 after the
    /// plan's first audit step agrees.
    /// </summary>
    private record Deepen(long Id, long? ApplyListId, long MaterialNameListId, decimal PurchaseNum, decimal? RealPurchaseNum, decimal? EstimatedTotalPrice,
        decimal? RealSinglePrice, long? ProviderId, string? OrderNo, string? Usage, int Status, int? PlanStatus, long? PurchaseBatchId, int? Month);
    private record Line(long Id, decimal PurchaseNum, decimal? EstimatedTotalPrice, string? MaterialCode, decimal PurchaseUnitPrice);
    private record Step(long Id, int Status, string? Result);
    /// <summary>
    /// PurchaseState as asserted here: 0 awaiting audit, 1 in audit, 2 passed, 3 rejected.
    /// </summary>
    private record Plan(long Id, int PurchaseState, int AuditDays, int? Audit1Result, string? Audit1Sign, string? Audit1UserName, decimal? EstimatedTotalPrice, List<Line> Items, List<Step> Processes);
    /// <summary>
    /// Answer of the audit check routes: Result says whether the caller may audit now, and Sequence
    /// gives the step that is due.
    /// </summary>
    private record Check(long Id, bool Result, int Sequence);
    private record Order(long Id, decimal TotalPrice, int MaterialItemNum, int Status, long Audit1By, long Audit2By, string? Audit1Name, int Audit1Result, string? Audit1Sign,
        string? Audit2Sign, string? ProviderName, List<Line> Items, List<Step> Processes);

    /// <summary>
    /// Client acting as the given person id and name within Project.
    /// </summary>
    private HttpClient As(long user, string name) => factory.User(user, name, Project);
    /// <summary>
    /// Reads one value straight from the test database. Used to find rows whose set route only
    /// answers true or false.
    /// </summary>
    private long Id(string sql) => factory.Scalar<long>(sql);
    private static async Task<T> Get<T>(HttpClient c, string url) => (await c.GetFromJsonAsync<T>(url))!;
    /// <summary>
    /// Looks plans up by batch number and requires exactly one match. A number prefix therefore
    /// works only while a single plan carries it.
    /// </summary>
    private static async Task<long> Option(HttpClient c, string batchNo) => Assert.Single(await c.Post<List<JsonElement>>(Batch + "batchoptions", new { batchNo })).GetProperty("id").GetInt64();
    /// <summary>
    /// Body for the audit routes. Result 1 agrees and 2 rejects, and the sign and remark are
    /// optional.
    /// </summary>
    private static object Audit(long id, int scene, int sequence, int result, string? sign = null, string? remark = null) => new { id, sceneId = scene, sequence, result, sign, remark };

    /// <summary>Materials A and B with (empty) stock, C without, a buyer to notify and a provider: once per run.</summary>
    private async Task<HttpClient> Setup()
    {
        var ann = As(51, "Ann");
        // Later calls still get a fresh client as the same user, but reuse the ids stored by the
        // first call.
        if (_a > 0) return ann;
        Assert.True(await ann.Post<bool>("/api/wh/material-type/add", new { name = "BuyT5109", code = "BuyT5109", parentId = 0 }));
        var type = Id("SELECT id FROM wh_material_type WHERE code = 'BuyT5109'");
        foreach (var code in new[] { "A", "B", "C" })
            Assert.True(await ann.Post<bool>("/api/wh/material-name-list/set", new { projectId = Project, code = "BUY5109-" + code, name = "Buy " + code, unitName = "t", materialTypeId = type }));
        (_a, _b, _c) = (Id("SELECT id FROM wh_material_name_list WHERE code = 'BUY5109-A'"), Id("SELECT id FROM wh_material_name_list WHERE code = 'BUY5109-B'"), Id("SELECT id FROM wh_material_name_list WHERE code = 'BUY5109-C'"));
        // Only A and B get a stock summary row. C is left without one so that a requisition for it
        // can be shown refused.
        foreach (var m in new[] { _a, _b }) Assert.True(await ann.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = m, num = 0, availableNum = 0 }));
        // The buyer's person id 61 is also the first plan auditor in the plan tests.
        Assert.True(await ann.Post<bool>("/api/wh/buyer-auditor/set", new { sequence = 1, roleName = "buyer", personName = "Bea", personId = "61" }));
        Assert.True(await ann.Post<bool>("/api/wh/provider/set", new { name = "Buy Ironworks 5109", contractPersonName = "Lin" }));
        _provider = Id("SELECT id FROM wh_provider WHERE name = 'Buy Ironworks 5109'");
        return ann;
    }

    /// <summary>An audit scene with one role and one auditor (of this project) per step 1, 2, ….</summary>
    private static async Task Scene(HttpClient c, long scene, bool sign, int notice, params (long Person, string Name)[] steps)
    {
        // The scene id is passed explicitly, so calling Scene again with the same id targets the
        // same scene. The notificationType is the Type that urge notifications carry.
        Assert.True(await c.Post<bool>("/api/wh/audit-scene/set", new { id = scene, name = $"buy-scene-{scene}", startSequence = 1, isMandatorySign = sign, notificationType = notice }));
        for (var seq = 1; seq <= steps.Length; seq++)
        {
            // Roles are named buy-{scene}-{seq}: Scene(ann, 1, …, (61, "Bea"), (62, "Cal")) gives
            // buy-1-1 for person 61 and buy-1-2 for person 62.
            Assert.True(await c.Post<bool>("/api/wh/audit-roles/set", new { sceneId = scene, sequence = seq, name = $"buy-{scene}-{seq}" }));
            // The set route returns only a bool, so the new role's id is found by listing the
            // scene's roles and matching the name.
            var role = (await c.Post<List<JsonElement>>("/api/wh/audit-roles/list", new { sceneId = scene })).Single(r => r.GetProperty("name").GetString() == $"buy-{scene}-{seq}").GetProperty("id").GetInt64();
            Assert.True(await c.Post<bool>("/api/wh/auditors/set", new { sceneId = scene, roleId = role, personnelId = steps[seq - 1].Person, name = steps[seq - 1].Name, projectId = Project }));
        }
    }

    /// <summary>
    /// Fetches up to 1000 requirements, keeps the given usage, and sorts by Id so the list follows
    /// creation order.
    /// </summary>
    private static async Task<List<Deepen>> Deepens(HttpClient c, string usage) =>
        (await c.Post<Paged<Deepen>>(Deepen_ + "page", new { page = 1, size = 1000 })).Items.Where(d => d.Usage == usage).OrderBy(d => d.Id).ToList();

    /// <summary>
    /// Each item becomes one requirement. If the batch route answers false, the result is an empty
    /// list rather than a refreshed read.
    /// </summary>
    private static async Task<List<Deepen>> Requisitions(HttpClient c, string usage, params (long Material, decimal Num)[] items) =>
        await c.Post<bool>("/api/wh/apply-list/batchaddpurchase", items.Select(i => new { materialNameListId = i.Material, applyNum = i.Num, usage })) ? await Deepens(c, usage) : [];

    /// <summary>Moves a requirement to "ordered" (the purchasing platform's status) through the deepen records' set route.</summary>
    private static async Task Ordered(HttpClient c, Deepen d) => Assert.True(await c.Post<bool>(Deepen_ + "set",
        new { id = d.Id, projectId = Project, applyId = d.ApplyListId, materialNameListId = d.MaterialNameListId, purchaseNum = d.PurchaseNum, status = 5 }));

    /// <summary>
    /// Returns the raw status and body so that failures outside the Refused helper's format can
    /// still be checked. The pattern `is var r` always matches, so `default` is never returned.
    /// </summary>
    private static async Task<(HttpStatusCode, string)> Send(HttpClient c, string url, object body) =>
        await c.PostAsJsonAsync(url, body) is var r ? (r.StatusCode, await r.Content.ReadAsStringAsync()) : default;

    [Fact]
    public async Task Requirements_are_added_deepened_reworked_and_withdrawn()
    {
        var ann = await Setup();
        // One single requisition and then a batch of two, all under usage j12, so the three
        // requirements read back as A 8, B 4, A 3.
        Assert.True(await ann.Post<bool>("/api/wh/apply-list/addpurchase", new { materialNameListId = _a, applyNum = 8, usage = "j12", hopeArriveTime = "2025-06-01" }));
        var d = await Requisitions(ann, "j12", (_b, 4), (_a, 3));
        Assert.Equal([(_a, 8m, 1), (_b, 4m, 1), (_a, 3m, 1)], d.Select(x => (x.MaterialNameListId, x.PurchaseNum, x.Status)));
        var sent = factory.Services.GetRequiredService<NotificationClient>().Sent;
        // Each new requirement records a notification of type 3001001 whose Url ends with that
        // requirement's id.
        Assert.All(d, x => Assert.Contains(sent, n => n.Type == 3001001 && n.Params["Url"].EndsWith($"id={x.Id}")));
        // Only ordered requirements are deepened; a batch leaves the others as they are.
        foreach (var x in d.Take(2)) await Ordered(ann, x);
        // The sample image is sent with spaces around it, and the provider-material list later
        // shows it trimmed.
        Assert.True(await ann.Post<bool>(Deepen_ + "deepen", new { id = d[0].Id, realSinglePrice = 12.5, providerId = _provider, sampleImage = " a.png " }));
        var bob = As(52, "Bob");
        // Two ids are sent by the second user, but only the ordered one, d[1], is deepened. d[2]
        // stays as it was, and the call still answers true.
        Assert.True(await bob.Post<bool>(Deepen_ + "batchdeepen", new object[] {
            new { id = d[1].Id, realSinglePrice = 7, providerId = _provider, sampleImage = "b.png" }, new { id = d[2].Id, realSinglePrice = 9, providerId = _provider } }));
        // Filtering by provider returns d[0] at 12.5 and d[1] at 7. The unordered d[2] is absent.
        var deepened = (await ann.Post<Paged<Deepen>>(Deepen_ + "getdeepens", new { page = 1, size = 1000, providerId = _provider })).Items.Where(x => x.Usage == "j12");
        Assert.Equal([(d[0].Id, 12.5m), (d[1].Id, 7m)], deepened.OrderBy(x => x.Id).Select(x => (x.Id, x.RealSinglePrice ?? 0)));
        // mydeepens lists only the requirements the caller deepened, so this user sees d[1] alone.
        Assert.Equal(d[1].Id, Assert.Single((await bob.Post<Paged<Deepen>>(Deepen_ + "mydeepens", new { page = 1, size = 1000 })).Items, x => x.Usage == "j12").Id);
        // Deepening with a provider also records a provider-material row carrying the sample
        // image, one for A and one for B.
        Assert.Equal(["a.png", "b.png"], (await ann.Post<List<JsonElement>>("/api/wh/provider-material/list", new { })).Where(p => p.GetProperty("providerId").GetInt64() == _provider)
            .OrderBy(p => p.GetProperty("materialId").GetInt64()).Select(p => p.GetProperty("sampleImage").GetString()));
        // The purchasing platform's requirements are numbered per page and carry who deepened them.
        var platform = factory.Services.GetRequiredService<PurchasePlatformService>();
        // Seeds the platform service with one item linked to d[0]'s apply id and one linked to an
        // unknown apply id.
        platform.Add(new PurchaseRequisitionItemResponse { Id = 1, MaterialName = "Buy A", ApplyId = d[0].ApplyListId!.Value }, Project);
        platform.Add(new PurchaseRequisitionItemResponse { Id = 2, MaterialName = "elsewhere", ApplyId = 424242 }, Project);
        var requisitions = (await ann.Post<Paged<PurchaseRequisitionItemResponse>>(Deepen_ + "getrequisitions", new { page = 1, size = 50 })).Items;
        // Items are numbered 1, 2 within the page. Only the item linked to a deepened requirement
        // gets the deepener's name and an ordered status.
        Assert.Equal([(1, "Ann", PurchaseRequisitionStatus.已下单), (2, null, default)], requisitions.Select(r => (r.Sequence, r.PickUser, r.Status)));
        // EstimatedTotalPrice is real quantity times estimated unit price: 5 × 12 = 60.
        // PurchaseNum stays at 4.
        Assert.True(await ann.Post<bool>(Deepen_ + "setredeepen", new { id = d[1].Id, realPurchaseNum = 5, auditPurchaseNum = 5, estimatedSinglePrice = 12, orderNo = "PO5109-J12" }));
        var read = await Get<Deepen>(ann, $"{Deepen_}get?id={d[1].Id}");
        Assert.Equal((4m, 5m, 60m, "PO5109-J12"), (read.PurchaseNum, read.RealPurchaseNum, read.EstimatedTotalPrice, read.OrderNo));
        Assert.True(await ann.Post<bool>($"{Deepen_}withdrawdeepen/{d[1].Id}", new { }));
        read = await Get<Deepen>(ann, $"{Deepen_}get?id={d[1].Id}");
        // Withdrawing clears the price to 0, the provider to 0 and the order number to empty, and
        // returns the status to 5.
        Assert.Equal((0m, 0L, "", 5), (read.RealSinglePrice, read.ProviderId, read.OrderNo, read.Status));
        // Purchase-list rows stand apart from requirements, and the second one is sent without a
        // unit price.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-list/set", new { projectId = Project, mName = "J12 bolts", num = 10, preSinglePrice = 2 }));
        Assert.True(await ann.Post<bool>("/api/wh/purchase-list/set", new { projectId = Project, mName = "J12 nuts", num = 20 }));
        var lists = (await ann.Post<Paged<JsonElement>>("/api/wh/purchase-list/page", new { page = 1, size = 1000 })).Items.Where(p => p.GetProperty("mName").GetString()!.StartsWith("J12"));
        Assert.Equal([("J12 bolts", 10m), ("J12 nuts", 20m)], lists.Select(p => (p.GetProperty("mName").GetString(), p.GetProperty("num").GetDecimal())).OrderBy(p => p.Item1));
    }

    [Fact]
    public async Task Requirement_rules_refuse_bad_items_unknown_records_and_unknown_providers()
    {
        var ann = await Setup();
        // A requisition with material id 0 is refused with D0000.
        Assert.Equal("D0000", await ann.Refused(HttpMethod.Post, "/api/wh/apply-list/addpurchase", new { materialNameListId = 0, applyNum = 1 }));
        // A batch with one bad item is refused as a whole, so nothing tagged j12r is added.
        Assert.Equal("Data02", await ann.Refused(HttpMethod.Post, "/api/wh/apply-list/batchaddpurchase", new[] { new { materialNameListId = _a, usage = "j12r" }, new { materialNameListId = 0L, usage = "j12r" } }));
        // Material C has no stock summary, so its requisition is refused without a code.
        Assert.Null(await ann.Refused(HttpMethod.Post, "/api/wh/apply-list/addpurchase", new { materialNameListId = _c, applyNum = 1, usage = "j12r" })); // no stock summary
        Assert.Empty(await Deepens(ann, "j12r"));
        var d = await Requisitions(ann, "j12r2", (_a, 2));
        // d[0] was never moved to ordered, so it cannot be deepened.
        Assert.Equal("D1123", await ann.Refused(HttpMethod.Post, Deepen_ + "deepen", new { id = d[0].Id, realSinglePrice = 1, providerId = _provider }));
        Assert.Equal("D5000", await ann.Refused(HttpMethod.Post, Deepen_ + "deepen", new { id = 424242, realSinglePrice = 1 }));
        // For an unknown id, the batch route answers false instead of refusing like the single
        // deepen route.
        Assert.False(await ann.Post<bool>(Deepen_ + "batchdeepen", new[] { new { id = 424242 } }));
        Assert.Equal("D5000", await ann.Refused(HttpMethod.Post, Deepen_ + "withdrawdeepen/424242", new { }));
        // An id of 0 is refused as D1000, and an unknown id as D5000.
        Assert.Equal("D1000", await ann.Refused(HttpMethod.Post, Deepen_ + "setredeepen", new { id = 0 }));
        Assert.Equal("D5000", await ann.Refused(HttpMethod.Post, Deepen_ + "setredeepen", new { id = 424242 }));
        Assert.Equal("D5000", await ann.Refused(HttpMethod.Get, Deepen_ + "getunordered?providerId=424242"));
    }

    [Fact]
    public async Task Plans_are_compiled_audited_urged_rejected_reinitiated_and_passed()
    {
        var ann = await Setup();
        // Persons 61 and 62 become the auditors of steps 1 and 2 of scene 1.
        HttpClient bea = As(61, "Bea"), cal = As(62, "Cal");
        await Scene(ann, 1, false, 7001, (61, "Bea"), (62, "Cal"));
        var d = await Requisitions(ann, "j13", (_a, 8), (_b, 4), (_a, 3), (_b, 2));
        // The estimated total is the sum of quantity × unit price: 8 × 12.5 + 4 × 2 = 108.
        Assert.True(await ann.Post<bool>(Batch + "createplan", new { batchNo = "BUY5109-P-001", no = "N-001", version = "V1", submitDate = "2025-03-02", auditDays = 3,
            items = new object[] { new { deepId = d[0].Id, estimatedSinglePrice = 12.5, planArrive = "2025-04-01" }, new { deepId = d[1].Id, estimatedSinglePrice = 2 } } }));
        var header = await Get<JsonElement>(ann, Batch + "getplanheader");
        // The header proposes the next batch number, number and version, each one higher than the
        // last plan's.
        Assert.Equal(("BUY5109-P-002", "N-002", "V2", "project"), (header.GetProperty("batchNo").GetString(), header.GetProperty("no").GetString(), header.GetProperty("version").GetString(), header.GetProperty("belongProjectName").GetString()));
        var id = await Option(ann, "BUY5109-P");
        var mine = Assert.Single((await ann.Post<Paged<Plan>>(Batch + "myplans", new { page = 1, size = 10, inSource = 1, keyword = "BUY5109-P-001" })).Items);
        Assert.Equal((id, 0, 3), (mine.Id, mine.PurchaseState, mine.AuditDays));
        var plan = await Get<Plan>(ann, $"{Batch}getdetail?id={id}");
        Assert.Equal((2, 108m, 0), (plan.Items.Count, plan.EstimatedTotalPrice ?? 0, plan.PurchaseState));
        // The planned requirements move to status 2, take the plan id, and take the submit date's
        // year and month as Month.
        Assert.All((await Deepens(ann, "j13")).Take(2), x => Assert.Equal((2, 202503, id), (x.Status, x.Month ?? 0, x.PurchaseBatchId ?? 0)));
        // The first step's auditor agrees: the plan is in audit, its requirements in deepening, the next auditor can be urged.
        Assert.Equal((true, false), ((await bea.Post<Check>(Audit_ + "check", new { id, sceneId = 1 })).Result, (await cal.Post<Check>(Audit_ + "check", new { id, sceneId = 1 })).Result));
        Assert.True(await bea.Post<bool>(Audit_ + "audit", Audit(id, 1, 1, 1, "sig-bea", "ok")));
        // The plan moves into audit and stores the step 1 sign.
        Assert.Equal((1, "sig-bea"), await Get<Plan>(ann, $"{Batch}getdetail?id={id}") is var p ? (p.PurchaseState, p.Audit1Sign) : default);
        Assert.All((await Deepens(ann, "j13")).Take(2), x => Assert.Equal(3, x.Status));
        // getplans with auditType 0 lists plans the caller has audited, showing that auditor's
        // result and name.
        var audited = Assert.Single((await bea.Post<Paged<Plan>>(Batch + "getplans", new { page = 1, size = 10, inSource = 1, auditType = 0 })).Items, x => x.Id == id);
        Assert.Equal((1, "Bea"), (audited.Audit1Result, audited.Audit1UserName));
        Assert.Contains((await bea.Post<Paged<JsonElement>>(Batch + "queryappmypurchaseaudit", new { page = 1, size = 10 })).Items, x => x.GetProperty("id").GetInt64() == id);
        // Urging notifies the auditor of the next due step, person 62, with the scene's
        // notification type and the plan id.
        Assert.True(await ann.Post<bool>(Audit_ + "urgereview", new { id, sceneId = 1 }));
        Assert.Contains(factory.Services.GetRequiredService<NotificationClient>().Sent, n => n.Type == 7001 && n.UserId == 62 && n.Params["Id"] == id.ToString());
        // The second step's auditor agrees: the plan passes.
        Assert.True(await cal.Post<bool>(Audit_ + "audit", Audit(id, 1, 2, 1)));
        Assert.Equal(2, (await Get<Plan>(ann, $"{Batch}getdetail?id={id}")).PurchaseState);
        // A rejected plan hands its requirements back; reinitiated, its first step is due again.
        Assert.True(await ann.Post<bool>(Batch + "createplan", new { batchNo = "BUY5109-P-002", auditDays = 2, items = new[] { new { deepId = d[2].Id, estimatedSinglePrice = 4 } } }));
        var second = await Option(ann, "BUY5109-P-002");
        // The first plan has already passed, so its check reports Sequence 3, one past the scene's
        // last step. The new plan is due at step 1. The reply also carries the caller's stored
        // sign.
        var batchCheck = await bea.Post<JsonElement>(Audit_ + "batchcheck", new { ids = new[] { id, second }, sceneId = 1 });
        // The Web options read the camelCase item fields into the Check record.
        var checks = batchCheck.GetProperty("items").Deserialize<List<Check>>(JsonSerializerOptions.Web);
        Assert.Equal("sig-bea", batchCheck.GetProperty("sign").GetString()); // the auditor's sign of today
        Assert.Equal([new Check(id, false, 3), new Check(second, true, 1)], checks);
        Assert.True(await bea.Post<bool>(Audit_ + "audit", Audit(second, 1, 1, 2, remark: "too dear")));
        Assert.Equal(3, (await Get<Plan>(ann, $"{Batch}getdetail?id={second}")).PurchaseState);
        // Rejection hands d[2] back to status 1 and records the plan's state 3 on it as
        // PlanStatus.
        Assert.Equal((1, 3), (await Deepens(ann, "j13"))[2] is var back ? (back.Status, back.PlanStatus ?? 0) : default);
        Assert.True(await ann.Post<bool>(Batch + "reinitiate", new { id = second, auditDays = 5, items = new[] { new { deepId = d[2].Id, estimatedSinglePrice = 5, purchaseNum = 6 } } }));
        plan = await Get<Plan>(ann, $"{Batch}getdetail?id={second}");
        // Reinitiating resets the state to 0 and applies the new quantity and price: 6 × 5 = 30.
        Assert.Equal((0, 6m, 30m), (plan.PurchaseState, plan.Items[0].PurchaseNum, plan.EstimatedTotalPrice ?? 0));
        // Id is zeroed so the record compares on Result and Sequence only.
        Assert.Equal(new Check(0, true, 1), await bea.Post<Check>(Audit_ + "check", new { id = second, sceneId = 1 }) with { Id = 0 });
        // An approver's agreement ends the audit: the plan passes.
        Assert.True(await ann.Post<bool>(Batch + "createplan", new { batchNo = "BUY5109-P-003", items = new[] { new { deepId = d[3].Id, estimatedSinglePrice = 3 } } }));
        var third = await Option(ann, "BUY5109-P-003");
        var role = Id("SELECT id FROM wh_audit_roles WHERE name = 'buy-1-1'");
        // Sets the step 1 auditor again as an approver. From then on, that auditor's agreement
        // passes the plan even though step 2 has not audited.
        Assert.True(await ann.Post<bool>("/api/wh/auditors/set", new { sceneId = 1, roleId = role, personnelId = 61, name = "Bea", projectId = Project, isApprover = true }));
        Assert.True(await bea.Post<bool>(Audit_ + "batchaudit", new { sceneId = 1, result = 1, items = new[] { new { id = third, sequence = 1 } } }));
        // A process record attached to the plan is returned with its details.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-batch-process/set", new { purchaseBatchId = third, applyState = 2, result = "passed" }));
        Assert.Contains(await ann.Post<List<JsonElement>>("/api/wh/purchase-batch-process/list", new { }), x => x.GetProperty("purchaseBatchId").GetInt64() == third);
        plan = await Get<Plan>(ann, $"{Batch}getdetail?id={third}");
        Assert.Equal((2, "passed"), (plan.PurchaseState, Assert.Single(plan.Processes).Result));
    }

    [Fact]
    public async Task Plan_rules_refuse_strangers_unknown_plans_and_unequal_quantities()
    {
        var ann = await Setup();
        await Scene(ann, 1, false, 7001, (61, "Bea"), (62, "Cal"));
        var d = await Requisitions(ann, "j13r", (_b, 5));
        Assert.True(await ann.Post<bool>(Batch + "createplan", new { batchNo = "BUY5109-R-001", items = new[] { new { deepId = d[0].Id, estimatedSinglePrice = 1 } } }));
        // A set with id 5 and no items answers false instead of creating a plan.
        Assert.False(await ann.Post<bool>(Batch + "createplan", new { id = 5, batchNo = "BUY5109-R-009" }));
        var id = await Option(ann, "BUY5109-R");
        Assert.Equal("B0005", await ann.Refused(HttpMethod.Get, Batch + "getdetail?id=424242"));
        // A client made without a user gets a false check.
        Assert.False((await factory.CreateClient().Post<Check>(Audit_ + "check", new { id, sceneId = 1 })).Result);
        // Refusals outside the code's Oops answer 500: the wrong step's auditor, an empty batch check.
        Assert.Equal(HttpStatusCode.InternalServerError, (await Send(As(62, "Cal"), Audit_ + "audit", Audit(id, 1, 1, 1))).Item1);
        Assert.Equal(HttpStatusCode.InternalServerError, (await Send(ann, Audit_ + "batchcheck", new { ids = Array.Empty<long>(), sceneId = 1 })).Item1);
        // A requirement whose real quantity differs from its audited quantity blocks the audit.
        Assert.True(await ann.Post<bool>(Deepen_ + "setredeepen", new { id = d[0].Id, realPurchaseNum = 6, auditPurchaseNum = 5 }));
        // The refusal is a 400 whose body contains the mismatch message.
        Assert.Equal((HttpStatusCode.BadRequest, true), await Send(As(61, "Bea"), Audit_ + "audit", Audit(id, 1, 1, 1)) is var (status, body) ? (status, body.Contains("存在真实采购数量与审核数量不一致")) : default);
        // Reinitiating a plan with nothing to change answers false.
        Assert.True(await ann.Post<bool>(Batch + "reinitiate", new { id, items = new[] { new { deepId = d[0].Id, purchaseNum = 6 } } }));
        Assert.False(await ann.Post<bool>(Batch + "reinitiate", new { id, items = new[] { new { deepId = d[0].Id, purchaseNum = 6 } } }));
    }

    /// <summary>
    /// Order body for the create route. Lines are numbered from 1, and each names the requirements
    /// merged into it.
    /// </summary>
    private object NewOrder(string no, params (long Material, decimal Num, decimal Price, long[] Deeps)[] lines) => new { orderNo = no, providerId = _provider, orderDate = "2025-05-10",
        items = lines.Select((l, i) => new { sequence = i + 1, materialId = l.Material, purchaseNum = l.Num, purchaseUnitPrice = l.Price, deepIds = l.Deeps }) };

    [Fact]
    public async Task Orders_are_created_audited_priced_and_withdrawn()
    {
        var ann = await Setup();
        HttpClient oda = As(71, "Oda"), ole = As(72, "Ole");
        // Scene 3 requires a sign, and its urge notifications use type 7003.
        await Scene(ann, 3, true, 7003, (71, "Oda"), (72, "Ole"));
        // The order auditor table fixes who audits each step, and these show up as Audit1By and
        // Audit2By on the order.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-order-auditor/batch", new[] {
            new { sequence = 1, roleName = "o1", personnelId = 71L, name = "Oda", projectId = Project }, new { sequence = 2, roleName = "o2", personnelId = 72L, name = "Ole", projectId = Project } }));
        Assert.Equal(2, (await ann.Post<List<JsonElement>>("/api/wh/purchase-order-auditor/list", new { })).Count(a => a.GetProperty("personnelId").GetInt64() is 71 or 72));
        var d = await Requisitions(ann, "j14", (_a, 8), (_a, 3), (_b, 4));
        // Line A merges requirements of 8 and 3 into 11 units. Total 11 × 12.5 + 4 × 7 = 165.5.
        Assert.True(await ann.Post<bool>(Order_ + "create", NewOrder("PO5109-1", (_a, 11, 12.5m, [d[0].Id, d[1].Id]), (_b, 4, 7, [d[2].Id]))));
        var pending = Assert.Single((await ann.Post<Paged<Order>>(Order_ + "getpendingrevieworders", new { page = 1, size = 10, keyword = "PO5109-1" })).Items);
        Assert.Equal((165.5m, 2, 0, 71L, 72L), (pending.TotalPrice, pending.MaterialItemNum, pending.Status, pending.Audit1By, pending.Audit2By));
        var order = await Get<Order>(ann, $"{Order_}getdetails?id={pending.Id}");
        Assert.Equal([("BUY5109-A", 11m, 12.5m), ("BUY5109-B", 4m, 7m)], order.Items.Select(i => (i.MaterialCode, i.PurchaseNum, i.PurchaseUnitPrice)));
        Assert.Equal("Buy Ironworks 5109", order.ProviderName);
        Assert.Equal(new Check(0, true, 1), await oda.Post<Check>(Audit_ + "check", new { id = pending.Id, sceneId = 3 }) with { Id = 0 });
        Assert.True(await oda.Post<bool>(Audit_ + "audit", Audit(pending.Id, 3, 1, 1, "s71")));
        // After the first step agrees, the order has status 1.
        var ordered = Assert.Single((await ann.Post<Paged<Order>>(Order_ + "getordereds", new { page = 1, size = 10, keyword = "PO5109-1", status = new[] { 1 } })).Items);
        Assert.Equal((1, "Oda", "s71"), (ordered.Audit1Result, ordered.Audit1Name, ordered.Audit1Sign));
        // isMy lists orders the caller audits as well as orders the caller created.
        foreach (var mine in new[] { oda, ann }) // an order auditor's and the creator's own orders
            Assert.Contains((await mine.Post<Paged<Order>>(Order_ + "getordereds", new { page = 1, size = 100, isMy = true })).Items, o => o.Id == pending.Id);
        // With a provider id that is neither a provider nor a building, the creator sees his own orders of it.
        Assert.True(await ann.Post<bool>(Order_ + "set", new { orderNo = "PO5109-M", providerId = 5109777, projectId = Project }));
        Assert.Single((await ann.Post<Paged<Order>>(Order_ + "getordereds", new { page = 1, size = 10, isMy = true, providerId = 5109777 })).Items);
        // A line's audited quantity must equal its purchase quantity before the next step agrees.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-order-detail/setauditnum", new { key = order.Items[1].Id, value = 3 }));
        Assert.Contains("存在真实采购数量与审核数量不一致", (await Send(ole, Audit_ + "audit", Audit(pending.Id, 3, 2, 1, "s72"))).Item2);
        Assert.True(await ann.Post<bool>("/api/wh/purchase-order-detail/setauditnum", new { key = order.Items[1].Id, value = 4 }));
        Assert.True(await ole.Post<bool>(Audit_ + "audit", Audit(pending.Id, 3, 2, 1, "s72")));
        Assert.Equal("s72", (await Get<Order>(ann, $"{Order_}getdetails?id={pending.Id}")).Audit2Sign);
        // Price history of a material, by id or by code, and its distinct prices.
        async Task<JsonElement> Priced(string query) => Assert.Single((await Get<Paged<JsonElement>>(ann, "/api/wh/purchase-order-detail/getpricehistory?" + query)).Items,
            h => h.GetProperty("orderNo").GetString() == "PO5109-1");
        Assert.Equal("Buy Ironworks 5109", (await Priced($"id={_a}")).GetProperty("providerName").GetString());
        // A material code works as the keyword in place of an id.
        Assert.Equal(7m, (await Priced("keyword=BUY5109-B")).GetProperty("purchaseUnitPrice").GetDecimal());
        // Price options pair each distinct price with a time.
        Assert.Contains(await Get<List<ValueText<decimal, DateTime>>>(ann, $"/api/wh/purchase-order-detail/getpriceoptions?id={_a}"), x => x.Value == 12.5m);
        // Process steps and their status; a rejected order is withdrawn with its lines, steps and requirement links.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-order-process/set", new { orderId = pending.Id, status = 1, result = "submitted" }));
        var step = Assert.Single(await ann.Post<List<JsonElement>>("/api/wh/purchase-order-process/list", new { }), x => x.GetProperty("orderId").GetInt64() == pending.Id).GetProperty("id").GetInt64();
        // Changes only the step's status. Its result text stays.
        Assert.True(await ann.Post<bool>("/api/wh/purchase-order-process/setstatus", new { id = step, status = 2 }));
        Assert.Equal(new Step(step, 2, "submitted"), Assert.Single((await Get<Order>(ann, $"{Order_}getdetails?id={pending.Id}")).Processes));
        Assert.Null(await ann.Refused(HttpMethod.Post, $"{Order_}withdraw/{pending.Id}", new { })); // still in audit
        // Status 3 is the state in which withdrawal is accepted.
        Assert.True(await ann.Post<bool>(Order_ + "setstatus", new { id = pending.Id, status = 3 }));
        Assert.True(await ann.Post<bool>($"{Order_}withdraw/{pending.Id}", new { }));
        // After withdrawal the order is gone: its details answer 204.
        Assert.Equal(HttpStatusCode.NoContent, (await ann.GetAsync($"{Order_}getdetails?id={pending.Id}")).StatusCode);
        Assert.DoesNotContain((await Get<Paged<JsonElement>>(ann, $"/api/wh/purchase-order-detail/getpricehistory?id={_a}")).Items, h => h.GetProperty("orderId").GetInt64() == pending.Id);
        // Withdrawal released d[2], so a new order can link it again.
        Assert.True(await ann.Post<bool>(Order_ + "create", NewOrder("PO5109-2", (_b, 4, 7, [d[2].Id]))));
    }

    [Fact]
    public async Task Order_rules_refuse_empty_or_used_lines_bad_keys_and_a_missing_sign()
    {
        var ann = await Setup();
        await Scene(ann, 3, true, 7003, (71, "Oda"), (72, "Ole"));
        var d = await Requisitions(ann, "j14r", (_a, 2));
        // An order with no lines is refused.
        Assert.Equal("里面项为空", await ann.Refused(HttpMethod.Post, Order_ + "create", NewOrder("PO5109-X")));
        // A line with no requirement ids is refused.
        Assert.Equal("合并项为空", await ann.Refused(HttpMethod.Post, Order_ + "create", NewOrder("PO5109-X", (_a, 2, 3, []))));
        // A link to an unknown requirement cannot be inserted.
        Assert.Equal("插入关联数据失败", await ann.Refused(HttpMethod.Post, Order_ + "create", NewOrder("PO5109-X", (_a, 2, 3, [424242]))));
        Assert.True(await ann.Post<bool>(Order_ + "create", NewOrder("PO5109-R", (_a, 2, 3, [d[0].Id]))));
        // A requirement already linked to an order cannot be linked into another.
        Assert.Equal("插入关联数据失败", await ann.Refused(HttpMethod.Post, Order_ + "create", NewOrder("PO5109-Y", (_a, 2, 3, [d[0].Id]))));
        var id = Assert.Single((await ann.Post<Paged<Order>>(Order_ + "getpendingrevieworders", new { page = 1, size = 10, keyword = "PO5109-R" })).Items).Id;
        // A scene that requires a sign refuses an audit without one (an ArgumentException: 500).
        Assert.Equal(HttpStatusCode.InternalServerError, (await Send(As(71, "Oda"), Audit_ + "audit", Audit(id, 3, 1, 1))).Item1);
        // A deepened requirement whose provider has an order of the same number cannot be withdrawn.
        await Ordered(ann, d[0]);
        // Deepen d[0] with the same provider and give it the number of the existing order, so that
        // its withdrawal below is refused with D6024.
        Assert.True(await ann.Post<bool>(Deepen_ + "deepen", new { id = d[0].Id, realSinglePrice = 3, providerId = _provider }));
        Assert.True(await ann.Post<bool>(Deepen_ + "setredeepen", new { id = d[0].Id, orderNo = "PO5109-R" }));
        Assert.Equal("D6024", await ann.Refused(HttpMethod.Post, $"{Deepen_}withdrawdeepen/{d[0].Id}", new { }));
        Assert.Equal("订单ID不能为空", await ann.Refused(HttpMethod.Post, Order_ + "withdraw/0", new { }));
        Assert.Equal("订单不存在", await ann.Refused(HttpMethod.Post, Order_ + "withdraw/424242", new { }));
        Assert.Equal("订单状态无效", await ann.Refused(HttpMethod.Post, Order_ + "setstatus", new { id, status = 99 }));
        // The month filter is checked for format before any query runs.
        Assert.Equal("月份格式不正确", await ann.Refused(HttpMethod.Post, Order_ + "getordereds", new { page = 1, size = 10, month = "bad" }));
        Assert.Equal("D9002", await ann.Refused(HttpMethod.Post, "/api/wh/purchase-order-process/setstatus", new { id = 1, status = 99 }));
        Assert.False(await ann.Post<bool>("/api/wh/purchase-order-detail/setauditnum", new { key = 424242, value = 1 }));
        // A price-history request with neither id nor keyword is refused.
        Assert.Equal("d1000", await ann.Refused(HttpMethod.Get, "/api/wh/purchase-order-detail/getpricehistory"));
    }

    [Fact]
    public async Task Orders_lines_steps_and_order_auditors_arrive_by_message()
    {
        var ann = await Setup();
        // Messages go through the app's own CAP publisher and are handled asynchronously, so every
        // effect is waited for with Eventually.
        var bus = factory.Services.GetRequiredService<ICapPublisher>();
        // Returns the first matching row's id, or 0 when no row matches.
        async Task<long> Find(string url, Func<JsonElement, bool> match) =>
            (await ann.Post<List<JsonElement>>(url, new { })).Where(match).Select(e => e.GetProperty("id").GetInt64()).FirstOrDefault();
        Task<Order?> Details(long id) => ann.GetFromJsonAsync<Order>($"{Order_}getdetails?id={id}");
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrder:Set", new SetPurchaseOrderRequest { OrderNo = "PO5109-MSG", ProviderId = _provider, OrderDate = new DateTime(2025, 6, 1) });
        await HttpExtensions.Eventually(async () => await Find(Order_ + "list", o => o.GetProperty("orderNo").GetString() == "PO5109-MSG") > 0);
        var id = await Find(Order_ + "list", o => o.GetProperty("orderNo").GetString() == "PO5109-MSG");
        // The three messages are published together. The wait below expects all of them: status 3,
        // one line and one step.
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrder:SetStatus", new SetPurchaseOrderStatusRequest { Id = id, Status = PurchaseOrderStatus.已驳回 });
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderDetail:Set", new SetPurchaseOrderDetailRequest { OrderId = id, MaterialId = _b, PurchaseNum = 2, PurchaseUnitPrice = 9, Sequence = 1 });
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderProcess:Set", new SetPurchaseOrderProcessRequest { OrderId = id, Status = PurchaseOrderStatus.处理中, Result = "by message" });
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderAuditor:Set", new SetPurchaseOrderAuditorRequest { Sequence = 3, RoleName = "o3", PersonnelId = 73, Name = "Oli", ProjectId = Project });
        await HttpExtensions.Eventually(async () => await Details(id) is { Status: 3, Items.Count: 1, Processes.Count: 1 });
        var (line, step) = (await Details(id))! is var o1 ? (o1.Items[0].Id, o1.Processes[0].Id) : default;
        // The step's status change uses the same request type as an order's status change, with
        // the step id, and is read back as status 2.
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderProcess:SetStatus", new SetPurchaseOrderStatusRequest { Id = step, Status = PurchaseOrderStatus.已完成 });
        await HttpExtensions.Eventually(async () => (await Details(id))!.Processes[0].Status == 2);
        // A sync publishes its result; deletes remove the rows.
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrder:Sync", new SyncRequest<SetPurchaseOrderRequest> { Id = 51, TableName = "po", ResultEventId = "Other.System:PurchaseOrder5109", Data = new() { OrderNo = "PO5109-SYNC" } });
        await HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>("SELECT COUNT(*) FROM cap.published WHERE \"Name\" = 'Other.System:PurchaseOrder5109'") == 1));
        var auditor = await Find("/api/wh/purchase-order-auditor/list", a => a.GetProperty("personnelId").GetInt64() == 73);
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderAuditor:Delete", new KeyPurchaseOrderAuditorRequest { Id = auditor });
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderProcess:Delete", new KeyPurchaseOrderProcessRequest { Id = step });
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrderDetail:Delete", new KeyPurchaseOrderDetailRequest { Id = line });
        // The auditor is gone once Find answers 0.
        await HttpExtensions.Eventually(async () => await Details(id) is { Items.Count: 0, Processes.Count: 0 } && await Find("/api/wh/purchase-order-auditor/list", a => a.GetProperty("id").GetInt64() == auditor) == 0);
        await bus.PublishAsync("RenneVik.Warehouse.PurchaseOrder:Delete", new KeyPurchaseOrderRequest { Id = id });
        await HttpExtensions.Eventually(async () => (await ann.GetAsync($"{Order_}getdetails?id={id}")).StatusCode == HttpStatusCode.NoContent);
    }
}
