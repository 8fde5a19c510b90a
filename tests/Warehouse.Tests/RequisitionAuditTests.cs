/*
 * Exercises the warehouse requisition audit, the legacy leader-approval flow and the audit
 * configuration, both over HTTP and through CAP messages. The tests share the WarehouseFactory
 * collection fixture. Helpers build a material with 100 in stock plus an apply auditor, post
 * requisitions, and read rows back with raw SQL through factory.Scalar, so each test checks both
 * the API answers and the stored state. Every test tags its data with its own code, usage or name
 * prefix, because row lookups by usage or name expect exactly one match in the shared database.
 * Message handlers run asynchronously, so message tests poll cap.published or cap.received with
 * Eventually before asserting.
 */
using System.Net.Http.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Authentification.Client;
using RenneVik.CBP.Client;
using RenneVik.HardCost.Client;
using RenneVik.Message.Client;
using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace Warehouse.Tests;

/// <summary>Audit of requisitions (warehouse audit, the legacy CBP flow, their messages) and the audit configuration.</summary>
[Collection(nameof(WarehouseCollection))]
public class RequisitionAuditTests(WarehouseFactory factory)
{
    /// <summary>
    /// Shapes the JSON answers are read into; only the members named here are read, and any other
    /// fields in a response are ignored.
    /// </summary>
    private record Apply(long Id, int ApplyState, decimal? AuditNum, int? AuditResult, string? AuditReason, string? WarehouseAuditUserId);
    private record AuditApply(long Id, int ApplyState, decimal ApplyNum, string Code, string Usage, string TypeName);
    private record Step(long Id, long ApplyListId, string? Result, string? Remark, int ApplyState, string? CreateUserId);
    /// <summary>
    /// A success flag and a requisition state number, read from an answer with Item1/Item2 members;
    /// for example, agree-audit gives (true, 1) and reject-audit gives (true, 3).
    /// </summary>
    private record Outcome(bool Item1, int Item2);
    /// <summary>
    /// In the GET auditors/list answer, Id carries the personnel id (41, 42, 43 in the
    /// configuration test), and Sequence is the sequence of the auditor's role.
    /// </summary>
    private record Auditor(long Id, string Name, int Sequence, bool IsApprover);
    private record AuditorItem(long Id, long PersonnelId, string Name, string RoleName, int Sequence, bool IsApprover);
    private record Role(long Id, int Sequence, string Name, string? Notes);
    private record Process(long Id, long SubjectId, int Sequence, long RoleId, string? AuditorName, int AuditResult);
    private record Scene(long Id, string Name, string? Notes);
    private record ApplyAuditor(long Id, string? PersonName, string? PersonId, string? Remark);

    /// <summary>
    /// Prefix shared by every warehouse route used below.
    /// </summary>
    private const string Wh = "/api/wh/";
    /// <summary>
    /// Each access calls factory.User again, so the tests read it once into a local variable; user
    /// 7 is the applicant whose id later reappears in next_id_list.
    /// </summary>
    private HttpClient Keeper => factory.User(userId: 7, name: "keeper");
    private long Id(string sql) => factory.Scalar<long>(sql);
    /// <summary>
    /// Yields null whenever the scalar is not a string, including a database null.
    /// </summary>
    private string? Text(string sql) => factory.Scalar<object>(sql) as string;
    /// <summary>
    /// Counts published CAP messages by name whose content contains the fragment; the default empty
    /// fragment matches any content. The values are interpolated straight into the SQL, so they
    /// must not contain quotes.
    /// </summary>
    private long Published(string name, string like = "") =>
        Id($"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = '{name}' AND \"Content\" LIKE '%{like}%'");

    /// <summary>A material with 100 in stock, and a warehouse auditor (needed to start an audit).</summary>
    private async Task<long> Material(HttpClient c, string code)
    {
        // The type's name is the code plus "-t"; the audit list later reports it as TypeName (for
        // example "aud-j10-t").
        Assert.True(await c.Post<bool>(Wh + "material-type/add", new { name = code + "-t", code = code + "-t", parentId = 0 }));
        var type = Id($"SELECT id FROM wh_material_type WHERE name = '{code}-t'");
        Assert.True(await c.Post<bool>(Wh + "material-name-list/set", new { code, name = code + " name", unitName = "t", materialTypeId = type }));
        var material = Id($"SELECT id FROM wh_material_name_list WHERE code = '{code}'");
        // Stock and available stock both start at 100, and Available measures later locks against
        // this value: two requisitions of 5 and 7 leave 88.
        Assert.True(await c.Post<bool>(Wh + "real-time-summary/set", new { materialNameListId = material, num = 100, availableNum = 100 }));
        // Registers person "21" (Wang) as sequence-1 auditor of project 1; the first test signs in
        // as user 21 to act as this auditor.
        Assert.True(await c.Post<bool>(Wh + "apply-auditor/set", new { projectId = 1, sequence = 1, personName = "Wang", personId = "21" }));
        return material;
    }

    /// <summary>
    /// The defaults are 5 units and no automatic audit start, so the requisition stays in state 0.
    /// With audit true it enters state 1, under review. The id is found by usage, so each usage
    /// must be unique in the database.
    /// </summary>
    private async Task<long> Requisition(HttpClient c, long material, string usage, decimal num = 5, bool audit = false, string? outerId = null)
    {
        Assert.True(await c.Post<bool>(Wh + "apply-list/addapply", new { materialNameListId = material, applyNum = num, usage, autoStartAudit = audit, outerId }));
        return Id($"SELECT id FROM wh_apply_list WHERE usage = '{usage}'");
    }

    private async Task<Apply> Get(HttpClient c, long id) => (await c.GetFromJsonAsync<Apply>($"{Wh}apply-list/get?id={id}"))!;
    /// <summary>
    /// Lists every process step with an empty filter, then keeps only this requisition's steps on
    /// the client, ordered by Id.
    /// </summary>
    private async Task<List<Step>> Trail(HttpClient c, long id) =>
        (await c.Post<List<Step>>(Wh + "apply-list-process/list", new { })).Where(s => s.ApplyListId == id).OrderBy(s => s.Id).ToList();
    private decimal Available(long material) => factory.Scalar<decimal>($"SELECT available_num FROM wh_real_time_summary WHERE material_name_list_id = {material}");

    [Fact]
    public async Task Requisitions_are_audited_agreed_rejected_and_advanced_over_http()
    {
        // Flow: two requisitions enter review, one is agreed and one rejected, and the agreed one
        // is advanced to state 6. It then checks that an auto-passed requisition notifies the
        // users holding the outbound counting permission.
        var c = Keeper;
        var material = await Material(c, "aud-j10");
        var first = await Requisition(c, material, "aud-j10-a", 5, audit: true);
        var second = await Requisition(c, material, "aud-j10-b", 7, audit: true);
        // 100 - 5 - 7 = 88.
        Assert.Equal(88, Available(material)); // both quantities are locked
        var audits = (await c.Post<Paged<AuditApply>>(Wh + "apply-list/auditapplies", new { page = 1, size = 10, code = "aud-j10" })).Items;
        // Both requisitions are in state 1, and the newer one (second) is listed first.
        Assert.Equal([(second, 1, "aud-j10-t"), (first, 1, "aud-j10-t")], audits.Select(a => (a.Id, a.ApplyState, a.TypeName)));

        var auditor = factory.User(userId: 21, name: "Wang");
        Assert.Equal(new Outcome(true, 1), await auditor.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = first, sequence = 1, remark = "fine" }));
        // The reject call records auditNum 6, the remark, and the signing user 21 as the warehouse
        // auditor; AuditResult becomes 2 and the state becomes 3.
        Assert.Equal(new Outcome(true, 3), await auditor.Post<Outcome>(Wh + "apply-list/reject-audit", new { id = second, userId = 21, auditNum = 6, remark = "too many", sign = "s.png" }));
        Assert.Equal((3, 6m, 2, "too many", "21"), await Get(c, second) is var r ? (r.ApplyState, r.AuditNum, r.AuditResult, r.AuditReason, r.WarehouseAuditUserId) : default);
        // 88 + 7 = 95: the whole requested 7 is released, not the audited 6.
        Assert.Equal(95, Available(material)); // the rejected quantity is unlocked
        // Rejected requisitions leave the audit list, so only first remains.
        Assert.Equal(first, Assert.Single((await c.Post<Paged<AuditApply>>(Wh + "apply-list/auditapplies", new { page = 1, size = 10, code = "aud-j10" })).Items).Id);

        // next-audit takes the requisition id as outerId and stores the given auditState (6) as
        // the new state.
        Assert.Equal(new Outcome(true, 6), await auditor.Post<Outcome>(Wh + "apply-list/next-audit", new { outerId = first, auditNum = 5, sign = "a.png", userId = 21, auditState = 6 }));
        Assert.Equal((6, 5m, "21"), await Get(c, first) is var a ? (a.ApplyState, a.AuditNum, a.WarehouseAuditUserId) : default);
        // Three steps for first: one written at creation, one when the audit starts, and the
        // agreement carrying its remark. next-audit wrote no step.
        Assert.Equal(["发起申领(Begin Apply)", "发起审核", "fine"], (await Trail(c, first)).Select(s => s.Remark));
        // Steps for second carry states 0, 1 and 3, and only the rejection has a non-empty Result.
        Assert.Equal([(0, ""), (1, ""), (3, "拒绝(Rejected)")], (await Trail(c, second)).Select(s => (s.ApplyState, s.Result)));
        // An automatically passed requisition tells the outbound counting staff (the users granted Permissions:OutboundCounting).
        ((AuthClient)factory.Services.GetRequiredService<IAuthClient>()).Grant("warehouse:outbound:counting", 5045, "Kai");
        // The response is not checked; the assertion below looks only at the notification client's
        // Sent list, for type 5004 addressed to user 5045.
        await c.PostAsJsonAsync(Wh + "apply-list/addapply", new { materialNameListId = material, applyNum = 1, usage = "aud-j10-c", autoPass = true });
        Assert.Contains(((NotificationClient)factory.Services.GetRequiredService<INotificationClient>()).Sent, n => n.Type == 5004 && n.UserId == 5045);
    }

    [Fact]
    public async Task Agreeing_sets_the_audited_quantity_only_before_review_and_rejecting_stops_at_approval()
    {
        var c = Keeper;
        var material = await Material(c, "aud-rule");
        // Stays in state 0 (pending).
        var pending = await Requisition(c, material, "aud-rule-p");
        // Starts in state 1 (under review).
        var reviewing = await Requisition(c, material, "aud-rule-r", audit: true);
        // Pending: the first agreement must give a positive quantity; later a zero keeps the stored one.
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "apply-list/agree-audit", new { id = pending, auditNum = 0 }));
        Assert.Equal(new Outcome(true, 1), await c.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = pending, auditNum = 4 }));
        // The stored 4 is kept, and the state stays 0, as the next line checks.
        Assert.Equal(new Outcome(true, 1), await c.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = pending, auditNum = 0 }));
        Assert.Equal((0, 4m), await Get(c, pending) is var p ? (p.ApplyState, p.AuditNum) : default);
        // Under review the step is written but the quantity stays as stored.
        Assert.Equal(new Outcome(true, 1), await c.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = reviewing, auditNum = 9, remark = "seen" }));
        // AuditNum was never set on this requisition, so the 9 sent by the agreement left it null.
        Assert.Null((await Get(c, reviewing)).AuditNum);
        Assert.Equal("审核中(Reviewing)", (await Trail(c, reviewing)).Last().Result);
        // Approved (state 2 or later): agreeing does nothing, rejecting is refused; unknown ids are not found.
        Assert.Equal(new Outcome(true, 2), await c.Post<Outcome>(Wh + "apply-list/next-audit", new { outerId = reviewing, auditNum = 5, auditState = 2 }));
        Assert.Equal(new Outcome(false, 1), await c.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = reviewing, auditNum = 3 }));
        // Still three steps (creation, audit start and the "seen" agreement). Neither next-audit
        // nor the ignored agreement wrote a step.
        Assert.Equal(3, (await Trail(c, reviewing)).Count);
        Assert.Equal("err123", await c.Refused(HttpMethod.Post, Wh + "apply-list/reject-audit", new { id = reviewing, remark = "late" }));
        // An unknown outer id answers false, and the state echoes the requested auditState 2.
        Assert.Equal(new Outcome(false, 2), await c.Post<Outcome>(Wh + "apply-list/next-audit", new { outerId = 987654321, auditState = 2 }));
        Assert.Equal(new Outcome(false, 1), await c.Post<Outcome>(Wh + "apply-list/agree-audit", new { id = 987654321, auditNum = 1 }));
    }

    [Fact]
    public async Task Outer_batches_hear_of_rejections_and_status_changes()
    {
        var c = Keeper;
        var material = await Material(c, "aud-outer");
        // Statuses records, by numeric batch id, the last status the service sent to that outer
        // batch.
        var batches = factory.Services.GetRequiredService<RawMaterialRrequisitionClient>();
        var rejected = await Requisition(c, material, "aud-outer-a", outerId: "770001");
        var turnedDown = await Requisition(c, material, "aud-outer-b", outerId: "770002");
        var passed = await Requisition(c, material, "aud-outer-c", outerId: "770003");
        // "local" is not numeric, so status changes for this requisition are never sent to a
        // batch.
        var local = await Requisition(c, material, "aud-outer-d", outerId: "local");
        Assert.Equal(new Outcome(true, 3), await c.Post<Outcome>(Wh + "apply-list/reject-audit", new { id = rejected, auditNum = 1, remark = "no" }));
        // Rejecting a requisition that has numeric outer id 770001 sends status 2 to that batch.
        Assert.Equal(2, batches.Statuses[770001]);
        // Here outerId is the local requisition id. State 4 is also reported to batch 770002 as
        // status 2, like a rejection.
        Assert.Equal(new Outcome(true, 4), await c.Post<Outcome>(Wh + "apply-list/next-audit", new { outerId = turnedDown, auditNum = 1, sign = "x", auditState = 4 }));
        Assert.Equal(2, batches.Statuses[770002]);
        Assert.Equal(4, (await Get(c, turnedDown)).ApplyState);
        // apply-status: a numeric outer id goes to the batch; any other answers true without a call
        Assert.True(await (await c.PutAsync($"{Wh}apply-list/apply-status/{passed}/false", null)).Content.ReadFromJsonAsync<bool>());
        Assert.Equal(1, batches.Statuses[770003]);
        Assert.True(await (await c.PutAsync($"{Wh}apply-list/apply-status/{local}/true", null)).Content.ReadFromJsonAsync<bool>());
        // An unknown requisition id also answers true.
        Assert.True(await (await c.PutAsync($"{Wh}apply-list/apply-status/987654321/true", null)).Content.ReadFromJsonAsync<bool>());

        // OuterAudit: an audited requisition is reported; an unaudited one asks again later (a delayed message)
        var publisher = factory.Services.GetRequiredService<ICapPublisher>();
        // The message carries the outer id as Value, together with the material id. The
        // requisition for 770001 was rejected above, so its audit is already settled.
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyList:OuterAudit", new ValueText<string, long>("770001", material));
        await HttpExtensions.Eventually(() => Task.FromResult(Published("RenneVik.Cbp.ProductionBatch:OuterAudit", "\"OuterId\":\"770001\"") == 1));
        // Because that requisition was rejected, the report to the batch carries IsApproved false.
        Assert.Contains("\"IsApproved\":false", Text("SELECT \"Content\" FROM cap.published WHERE \"Name\" = 'RenneVik.Cbp.ProductionBatch:OuterAudit' AND \"Content\" LIKE '%\"OuterId\":\"770001\"%'"));
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyList:OuterAudit", new ValueText<string, long>("770003", material));
        // 770003 is still unaudited, so the handler publishes the same topic again. The count of 2
        // is this test's message plus the re-published one.
        await HttpExtensions.Eventually(() => Task.FromResult(Published("RenneVik.Warehouse.ApplyList:OuterAudit", "\"Value\":\"770003\"") == 2));
        // No batch report was published for 770003.
        Assert.Equal(0, Published("RenneVik.Cbp.ProductionBatch:OuterAudit", "770003"));

        // useByDayStat runs, but its statistics carry no user (UseById), so hard cost is sent nothing.
        await publisher.PublishAsync<object?>("RenneVik.Warehouse.ApplyList:useByDayStat", null);
        // The handler is only known to have succeeded. The check below shows that no statistics
        // were passed on to the hard-cost client.
        await HttpExtensions.Eventually(() => Task.FromResult(Id("SELECT COUNT(*) FROM cap.received WHERE \"Name\" = 'RenneVik.Warehouse.ApplyList:useByDayStat' AND \"StatusName\" = 'Succeeded'") == 1));
        Assert.Empty(factory.Services.GetRequiredService<MonthStatOfMaterialsClient>().Received);
    }

    [Fact]
    public async Task The_legacy_flow_is_started_refused_by_its_leader_and_restarted()
    {
        var c = Keeper;
        var material = await Material(c, "aud-flow");
        // A requisition in state 0, with no automatic audit.
        var id = await Requisition(c, material, "aud-flow-a");
        const string start = Wh + "apply-list/startnewaudit";
        // The path is made of segments separated by '/', each one a user id followed by ':' and a
        // name. Starting is refused with W2012 while the requisition has not been rejected.
        Assert.Equal("W2012", await c.Refused(HttpMethod.Post, start, new { applyId = id, path = "31:Li/32:Zhao" })); // not rejected yet
        // The answer is ignored; the rejection only serves to make a restart allowed.
        await c.Post<Outcome>(Wh + "apply-list/reject-audit", new { id, auditNum = 5, remark = "redo" });
        Assert.Equal("W2027", await c.Refused(HttpMethod.Post, start, new { applyId = id, path = "Li" })); // a path of user ids
        Assert.Equal("W2035", await c.Refused(HttpMethod.Post, start, new { applyId = 987654321, path = "31" }));
        // User 8 is not the applicant, so the call is refused with D1002.
        Assert.Equal("D1002", await factory.User(userId: 8).Refused(HttpMethod.Post, start, new { applyId = id, path = "31" })); // not the applicant

        // The recipients are stored the first time, and replaced by as many others on a restart.
        Assert.True(await c.Post<bool>(start, new { applyId = id, path = "31:Li/32:Zhao", remark = "go", userObjects = new[] { new { userId = 5, userName = "x", applyNum = 1 } } }));
        // The one recipient in userObjects is stored, with its user id 5 as collect_id text.
        Assert.Equal("5", Text($"SELECT collect_id FROM wh_apply_object WHERE apply_list_id = {id}"));
        Assert.Equal(1, (await Get(c, id)).ApplyState);
        // Only the first path level (31) is stored as the next id, so user 31 is the only one
        // allowed to act next.
        Assert.Equal("31", Text($"SELECT next_id_list FROM wh_apply_list WHERE id = {id}"));
        // The applicant (user 7) is not in next_id_list, so the rejection is refused with W2013.
        Assert.Equal("W2013", await c.Refused(HttpMethod.Post, Wh + "apply-list/reject", new { applyId = id })); // only the first level's leader
        var leader = factory.User(userId: 31, name: "Li");
        Assert.True(await leader.Post<bool>(Wh + "apply-list/reject", new { applyId = id, remark = "no" }));
        // After the leader rejects, the state is 3, next_id_list points back to the applicant (7),
        // and the leader's name is kept in previous_name_list.
        Assert.Equal((3, "7", "Li"), ((await Get(c, id)).ApplyState, Text($"SELECT next_id_list FROM wh_apply_list WHERE id = {id}"), Text($"SELECT previous_name_list FROM wh_apply_list WHERE id = {id}")));
        // User 31 is no longer the next person, so a second rejection is refused with W2014.
        Assert.Equal("W2014", await leader.Refused(HttpMethod.Post, Wh + "apply-list/reject", new { applyId = id }));
        // Rejected back to the applicant: now only the next person named (the applicant) may start it again.
        Assert.Equal("D1002", await leader.Refused(HttpMethod.Post, start, new { applyId = id, path = "31" }));
        Assert.True(await c.Post<bool>(start, new { applyId = id, path = "33", userObjects = new[] { new { userId = 6, userName = "y", applyNum = 1 } } }));
        // string_agg yields only "6": the recipient with user id 5 was replaced, not added to.
        Assert.Equal(("33", "6"), (Text($"SELECT next_id_list FROM wh_apply_list WHERE id = {id}"), Text($"SELECT string_agg(collect_id, ',') FROM wh_apply_object WHERE apply_list_id = {id}")));
    }

    [Fact]
    public async Task Auditors_and_process_steps_arrive_by_message()
    {
        var c = Keeper;
        var publisher = factory.Services.GetRequiredService<ICapPublisher>();
        // Reads one page of up to 1000 auditors and keeps only this test's person id, so rows left
        // by other tests do not interfere.
        async Task<List<ApplyAuditor>> Auditors() => (await c.Post<Paged<ApplyAuditor>>(Wh + "apply-auditor/page", new { page = 1, size = 1000 })).Items.Where(a => a.PersonId == "aud-61").ToList();
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyAuditor:Set", new SetApplyAuditorRequest { ProjectId = 1, PersonId = "aud-61", PersonName = "Sun" });
        await HttpExtensions.Eventually(async () => (await Auditors()).Count == 1);
        var sun = Assert.Single(await Auditors());
        // BusinessId names the row to update. Data sets only PersonId and Remark. The handler also
        // publishes a message under ResultEventId, which is awaited below.
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyAuditor:Sync", new SyncRequest<SetApplyAuditorRequest>
        { Id = 61, TableName = "auditor", BusinessId = sun.Id, ResultEventId = "Aud.Other:AuditorSynced", Data = new() { PersonId = "aud-61", Remark = "synced" } });
        await HttpExtensions.Eventually(async () => (await Auditors()).Single().Remark == "synced");
        Assert.Equal("Sun", (await Auditors()).Single().PersonName); // nulls keep the stored values
        await HttpExtensions.Eventually(() => Task.FromResult(Published("Aud.Other:AuditorSynced") == 1));
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyAuditor:Delete", new KeyApplyAuditorRequest { Id = sun.Id });
        await HttpExtensions.Eventually(async () => (await Auditors()).Count == 0);

        // The step is stored under list id 880001 as given, and Trail finds it through that id.
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyListProcess:Set", new SetApplyListProcessRequest { ApplyListId = 880001, Remark = "by message" });
        await HttpExtensions.Eventually(async () => (await Trail(c, 880001)).Count == 1);
        var step = Assert.Single(await Trail(c, 880001));
        // Without a BusinessId, the sync adds a second step instead of updating the first, so the
        // count goes to 2.
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyListProcess:Sync", new SyncRequest<SetApplyListProcessRequest>
        { Id = 62, TableName = "process", Data = new() { ApplyListId = 880001, Remark = "second" } });
        await HttpExtensions.Eventually(async () => (await Trail(c, 880001)).Count == 2);
        await publisher.PublishAsync("RenneVik.Warehouse.ApplyListProcess:Delete", new KeyApplyListProcessRequest { Id = step.Id });
        // Deleting by the first step's id leaves only the step written by the sync.
        await HttpExtensions.Eventually(async () => (await Trail(c, 880001)).Select(s => s.Remark).SequenceEqual(["second"]));
    }

    [Fact]
    public async Task Audit_scenes_roles_auditors_and_steps_are_configured_over_http()
    {
        var c = Keeper;
        Assert.True(await c.Post<bool>(Wh + "audit-scene/set", new { name = "aud-scene", notes = "first" }));
        Assert.True(await c.Post<bool>(Wh + "audit-scene/set", new { name = "aud-scene", notes = "again" })); // same name: an update
        // Deconstructs the positional Scene record into Id, Name and Notes.
        var (scene, _, notes) = Assert.Single((await c.Post<List<Scene>>(Wh + "audit-scene/list", new { })).Where(s => s.Name == "aud-scene"));
        Assert.Equal("again", notes);
        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = scene, name = "keeper", sequence = 2 }));
        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = scene, name = "manager", sequence = 1 }));
        var roles = await c.Post<List<Role>>(Wh + "audit-roles/list", new { sceneId = scene });
        // Roles are listed in ascending sequence order, so manager (sequence 1) comes before
        // keeper (sequence 2).
        Assert.Equal(["manager", "keeper"], roles.Select(r => r.Name));
        var (manager, keeper) = (roles[0].Id, roles[1].Id);

        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = scene, roleId = keeper, personnelId = 41, name = "Zhou", projectId = 1 }));
        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = scene, roleId = manager, personnelId = 42, name = "Wu", projectId = 1 }));
        // The GET list follows role sequence: Wu (manager, 1) comes before Zhou (keeper, 2).
        Assert.Equal([(42L, "Wu", 1), (41L, "Zhou", 2)], (await c.GetFromJsonAsync<List<Auditor>>($"{Wh}auditors/list?sceneId={scene}"))!.Select(a => (a.Id, a.Name, a.Sequence)));
        var zhou = (await c.Post<List<AuditorItem>>(Wh + "auditors/list", new { sceneId = scene })).Single(a => a.PersonnelId == 41);
        Assert.Equal(("keeper", false), (zhou.RoleName, zhou.IsApprover));
        Assert.True(await c.Post<bool>(Wh + "auditors/approver", new { key = zhou.Id, value = true }));
        Assert.True(await c.Post<bool>(Wh + "auditors/disable", new { key = zhou.Id, value = true }));
        // The POST list still shows the disabled auditor, with the approver flag set just above.
        Assert.True((await c.Post<List<AuditorItem>>(Wh + "auditors/list", new { sceneId = scene })).Single(a => a.Id == zhou.Id).IsApprover);
        // The per-scene list is cached, and disabling refreshes it: the disabled auditor leaves it.
        Assert.Equal([(42L, "Wu")], (await c.GetFromJsonAsync<List<Auditor>>($"{Wh}auditors/list?sceneId={scene}"))!.Select(a => (a.Id, a.Name)));
        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = scene, roleId = manager, personnelId = 43, name = "Zheng", projectId = 1 }));
        // Zheng takes the manager role and replaces Wu. Zhou stays disabled, so only Zheng is
        // listed.
        Assert.Equal([(43L, "Zheng")], (await c.GetFromJsonAsync<List<Auditor>>($"{Wh}auditors/list?sceneId={scene}"))!.Select(a => (a.Id, a.Name)));

        Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = 1, sceneId = scene, subjectId = 9101, sequence = 1, roleId = manager, auditorId = 43, auditorName = "Zheng", auditResult = 1 }));
        Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = 1, sceneId = scene, subjectId = 9101, sequence = 2, roleId = keeper, auditorId = 41, auditorName = "Zhou" }));
        // Same project, scene, subject and sequence, so the existing step is updated. The omitted
        // roleId arrives as 0 and is written, auditorName is null and keeps "Zhou", and the result
        // becomes 2.
        Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = 1, sceneId = scene, subjectId = 9101, sequence = 2, auditResult = 2 })); // same step: an update
        var page = await c.Post<Paged<Process>>(Wh + "audit-process/page", new { page = 1, size = 10, sceneId = scene, subjectId = 9101 });
        Assert.Equal([(1, manager, "Zheng", 1), (2, 0L, "Zhou", 2)], page.Items.Select(p => (p.Sequence, p.RoleId, p.AuditorName, p.AuditResult))); // zeros are written, nulls kept

        Assert.True(await c.Post<bool>(Wh + "apply-auditor/set", new { projectId = 1, sequence = 1, personName = "Qin", personId = "aud-71" }));
        var qin = (await c.Post<Paged<ApplyAuditor>>(Wh + "apply-auditor/page", new { page = 1, size = 1000 })).Items.Single(a => a.PersonId == "aud-71");
        // Only the id and the remark are sent; the next line shows that the name is kept.
        Assert.True(await c.Post<bool>(Wh + "apply-auditor/set", new { id = qin.Id, remark = "main" }));
        Assert.Equal(("Qin", "main"), (await c.Post<Paged<ApplyAuditor>>(Wh + "apply-auditor/page", new { page = 1, size = 1000 })).Items.Where(a => a.Id == qin.Id).Select(a => (a.PersonName, a.Remark)).Single());
    }

    [Fact]
    public async Task Audit_configuration_refuses_clashes_and_bad_keys()
    {
        var c = Keeper;
        Assert.True(await c.Post<bool>(Wh + "audit-scene/set", new { name = "aud-s1" }));
        Assert.True(await c.Post<bool>(Wh + "audit-scene/set", new { name = "aud-s2" }));
        var s2 = Id("SELECT id FROM wh_audit_scene WHERE name = 'aud-s2'");
        // Renaming s2 to a name already used by s1 is refused with D3001.
        Assert.Equal("D3001", await c.Refused(HttpMethod.Post, Wh + "audit-scene/set", new { id = s2, name = "aud-s1" }));

        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = s2, name = "r1", sequence = 1 }));
        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = s2, name = "r2", sequence = 2 }));
        // No id is sent; the existing role with sequence 2 (r2) is found by its sequence and
        // renamed to r3.
        Assert.True(await c.Post<bool>(Wh + "audit-roles/set", new { sceneId = s2, name = "r3", sequence = 2, notes = "renamed" })); // found by sequence
        Assert.Equal(["r1", "r3"], (await c.Post<List<Role>>(Wh + "audit-roles/list", new { sceneId = s2 })).Select(r => r.Name));
        // This again targets the sequence-2 role, and renaming it to r1 clashes with the existing
        // r1, so it is refused with D6009.
        Assert.Equal("D6009", await c.Refused(HttpMethod.Post, Wh + "audit-roles/set", new { sceneId = s2, name = "r1", sequence = 2 })); // r1 moved onto r3's sequence
        // Role ids in list order: roles[0] is r1 and roles[1] is r3.
        var roles = (await c.Post<List<Role>>(Wh + "audit-roles/list", new { sceneId = s2 })).Select(r => r.Id).ToList();

        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = s2, roleId = roles[0], personnelId = 51, name = "A", projectId = 1, isApprover = true }));
        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = s2, roleId = roles[1], personnelId = 52, name = "B", projectId = 1 }));
        var b = (await c.Post<List<AuditorItem>>(Wh + "auditors/list", new { sceneId = s2 })).Single(a => a.PersonnelId == 52);
        // Moving B onto r1, which A already holds, is refused with D1006.
        Assert.Equal("D1006", await c.Refused(HttpMethod.Post, Wh + "auditors/set", new { id = b.Id, sceneId = s2, roleId = roles[0], personnelId = 52, name = "B", projectId = 1 }));
        // C replaces A on r1 without sending isApprover. The next line shows that A's true flag
        // stays, since a false value is not written.
        Assert.True(await c.Post<bool>(Wh + "auditors/set", new { sceneId = s2, roleId = roles[0], personnelId = 53, name = "C", projectId = 1 })); // same role: replaces A
        Assert.Equal([("C", true), ("B", false)], (await c.Post<List<AuditorItem>>(Wh + "auditors/list", new { sceneId = s2 })).Select(a => (a.Name, a.IsApprover))); // false is not written
        // Keys of zero or below are refused with D8000, while an unknown positive key succeeds
        // with no effect.
        Assert.Equal("D8000", await c.Refused(HttpMethod.Post, Wh + "auditors/disable", new { key = 0, value = true }));
        Assert.Equal("D8000", await c.Refused(HttpMethod.Post, Wh + "auditors/approver", new { key = -1, value = true }));
        Assert.True(await c.Post<bool>(Wh + "auditors/approver", new { key = 987654321, value = true })); // unknown: nothing to do

        Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = 1, sceneId = s2, subjectId = 9201, sequence = 1 }));
        Assert.True(await c.Post<bool>(Wh + "audit-process/set", new { projectId = 1, sceneId = s2, subjectId = 9202, sequence = 1 }));
        var other = (await c.Post<Paged<Process>>(Wh + "audit-process/page", new { page = 1, size = 10, subjectId = 9202 })).Items.Single();
        // Moving subject 9202's step onto subject 9201 with sequence 1, which already has a step,
        // is refused with "record_exist".
        Assert.Equal("record_exist", await c.Refused(HttpMethod.Post, Wh + "audit-process/set", new { id = other.Id, projectId = 1, sceneId = s2, subjectId = 9201, sequence = 1 }));
        // Total counts every step of scene s2, despite the page size of 1. The 2 shows that the
        // refused move neither added nor merged a row.
        Assert.Equal(2, (await c.Post<Paged<Process>>(Wh + "audit-process/page", new { page = 1, size = 1, sceneId = s2 })).Total);
    }
}
