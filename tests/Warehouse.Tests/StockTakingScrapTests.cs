/*
 * Drives the warehouse API over HTTP to check stock-taking and scrap. Each test first seeds a
 * material type, a material, its stock summary and its per-location stock through Stocked. It then
 * posts counts or scrap records and reads back the check and damage pages, the summary, the
 * per-location stock and the ledger filtered by event type. Ids that the API answers with only a
 * bool are read straight from the database with factory.Scalar, so materials and locations need
 * unique codes and names. Each test has its own user id and code prefix, which keeps its rows
 * apart in the shared database, and the last test publishes CAP messages and polls with Eventually
 * until background handlers apply them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;

namespace Warehouse.Tests;

/// <summary>Stock-taking (check records) and scrap (damage records) over the real-time stock and its ledger.</summary>
[Collection(nameof(WarehouseCollection))]
public class StockTakingScrapTests(WarehouseFactory factory)
{
    /// <summary>
    /// These are trimmed shapes of the API's JSON answers that declare only the properties the
    /// assertions read; the web defaults of System.Http.Json match them by name without regard to
    /// case.
    /// </summary>
    private record Tree(long Id, string Name, List<Tree>? Children);
    private record AtLocation(long MaterialNameListId, decimal StockNum);
    private record Loc(long Id, decimal Num);
    /// <summary>
    /// Lost and Win are nullable: a count below the stock fills Lost, a count above fills Win, and
    /// an even count gives Lost 0 with Win null, as the assertions below show.
    /// </summary>
    private record Check(long Id, string MCode, decimal BeforeNum, decimal AfterNum, decimal? Lost, decimal? Win, string? Remark, List<Loc>? LocationItems);
    private record CheckRow(long Id, long MaterialNameListId, decimal AfterNum, string? Remark);
    /// <summary>
    /// The tests see State 1 for a record waiting for confirmation, 2 once the stock is taken out
    /// and 3 after revoking.
    /// </summary>
    private record Damage(long Id, int State, string MCode, decimal BeforeNum, decimal Num, decimal AfterNum, string? Remark);
    private record DamageRow(long Id, long MaterialNameListId, int State, decimal Num, string? Attachment, string? Remark);
    private record Summary(long Id, decimal Num, decimal AvailableNum, decimal LockNum);
    private record Located(long MaterialId, long LocationId, decimal Num);
    /// <summary>
    /// The tests filter the ledger by EventType 3 for counts, 4 for scrap and 9 for the reverse
    /// entry of a revoked scrap.
    /// </summary>
    private record Ledger(int EventType, decimal Num, decimal AfterNum);
    private record Lock(long MaterialNameListId, long OriginId);

    private const string AddCheck = "/api/wh/check-record/addcheckrecord", BatchCheck = "/api/wh/check-record/batchaddcheckrecord",
        AddDamage = "/api/wh/damage-record/adddamagerecord", Verify = "/api/wh/damage-record/verifydamagerecord", Repeal = "/api/wh/damage-record/repealdamagerecord";
    /// <summary>
    /// This unboxes the first column of the first row as long, so the queried column must be a
    /// bigint. A query with no row gives a null from ExecuteScalar, and the cast then throws.
    /// </summary>
    private long Id(string sql) => factory.Scalar<long>(sql);
    /// <summary>
    /// Only the first matching row is taken, so the test assumes one summary per material.
    /// </summary>
    private long SummaryOf(long material) => Id($"SELECT id FROM wh_real_time_summary WHERE material_name_list_id = {material}");
    /// <summary>
    /// This unwraps the Items of a Paged answer; Post has already failed the test on a non-success
    /// status.
    /// </summary>
    private static async Task<List<T>> Items<T>(HttpClient client, string url, object body) => (await client.Post<Paged<T>>(url, body)).Items;
    private static Task<List<Check>> Checks(HttpClient client, string code) => Items<Check>(client, "/api/wh/check-record/page", new { page = 1, size = 50, mCode = code });
    private static Task<List<Damage>> Damages(HttpClient client, object body) => Items<Damage>(client, "/api/wh/damage-record/page", body);
    private static async Task<Summary> Stock(HttpClient client, long summary) => (await client.GetFromJsonAsync<Summary>($"/api/wh/real-time-summary/get?id={summary}"))!;
    /// <summary>
    /// Every location row of every material is fetched and filtered here rather than by the API.
    /// The tuples are sorted by location and then by quantity, so comparisons do not depend on the
    /// order the API returns.
    /// </summary>
    private static async Task<List<(long, decimal)>> StockAt(HttpClient client, long material) =>
        (await client.Post<List<Located>>("/api/wh/real-time-location/list", new { })).Where(l => l.MaterialId == material).Select(l => (l.LocationId, l.Num)).Order().ToList();
    /// <summary>
    /// The anonymous property eventType takes its name from the parameter, so the query filters the
    /// ledger of one summary by that event type.
    /// </summary>
    private static Task<List<Ledger>> LedgerOf(HttpClient client, long summary, int eventType) =>
        Items<Ledger>(client, "/api/wh/real-time-detail/query", new { page = 1, size = 50, id = summary, eventType });
    /// <summary>
    /// The unpaged list is filtered on the client, so it sees the rows of one material whatever the
    /// page filters would do.
    /// </summary>
    private async Task<List<DamageRow>> DamageRows(HttpClient client, long material) =>
        (await client.Post<List<DamageRow>>("/api/wh/damage-record/list", new { })).Where(d => d.MaterialNameListId == material).ToList();

    /// <summary>A material with a summary (project 0) and its stock at the given locations.</summary>
    private async Task<long> Stocked(HttpClient client, string code, decimal num, decimal? perPrice, decimal lockNum, params (long Location, decimal Num)[] at)
    {
        // COALESCE turns a missing type into 0, so the first call in a run creates ChkScrType and
        // every later call reuses it.
        const string typeSql = "SELECT COALESCE(MAX(id), 0) FROM wh_material_type WHERE name = 'ChkScrType'";
        if (Id(typeSql) == 0) Assert.True(await client.Post<bool>("/api/wh/material-type/add", new { name = "ChkScrType", code = "ChkScrType", parentId = 0 }));
        // The type id is read again after the add because the add answers only true or false.
        var type = Id(typeSql);
        Assert.True(await client.Post<bool>("/api/wh/material-name-list/set", new { projectId = 0, code, name = code + " name", unitName = "t", materialTypeId = type }));
        // The material id is read back by its code, which therefore must be unique across the
        // whole run.
        var material = Id($"SELECT id FROM wh_material_name_list WHERE code = '{code}'");
        // availableNum is num less lockNum; for example, SCRR-X gets 3 with 1 locked, so 2 is
        // available.
        Assert.True(await client.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = material, num, availableNum = num - lockNum, lockNum, perPrice }));
        // Location quantities need not add up to num: SCRR-Y has 5 in its summary but only 2 at
        // its one location.
        foreach (var (location, n) in at)
            Assert.True(await client.Post<bool>("/api/wh/real-time-location/set", new { materialId = material, locationId = location, num = n }));
        return material;
    }

    /// <summary>
    /// This adds a location under parent, where 0 means top level, and reads the id back by the
    /// name, which must be unique.
    /// </summary>
    private async Task<long> Location(HttpClient client, string name, long parent)
    {
        Assert.True(await client.Post<bool>("/api/wh/location/add", new { key = parent, value = name }));
        return Id($"SELECT id FROM wh_location WHERE name = '{name}'");
    }

    /// <summary>The code of a 400 answer, else its message.</summary>
    private static async Task<string> Refusal(HttpClient client, string url, object body)
    {
        // Both properties must exist, because GetProperty throws on a missing one. Only a JSON
        // null code makes GetString return null, and that lets the message stand in for it.
        var response = await client.PostAsJsonAsync(url, body);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = await response.Content.ReadFromJsonAsync<JsonElement>();
        return error.GetProperty("code").GetString() ?? error.GetProperty("message").GetString()!;
    }

    [Fact]
    public async Task Stock_is_counted_per_location_in_single_and_batch_checks_over_http()
    {
        // A holds 10, split 6 at Bay1 and 4 at Bay2, and B holds 8, all at Bay1; both Bays are
        // children of Yard.
        var client = factory.User(userId: 5120, projectId: 0);
        var yard = await Location(client, "ChkScrYard", 0);
        var (bay1, bay2) = (await Location(client, "ChkScrBay1", yard), await Location(client, "ChkScrBay2", yard));
        var a = await Stocked(client, "CHKS-A", 10, 2, 0, (bay1, 6), (bay2, 4));
        var b = await Stocked(client, "CHKS-B", 8, 5, 0, (bay1, 8));
        // The count starts from the location tree and the materials stored at one location.
        var root = Assert.Single((await client.GetFromJsonAsync<List<Tree>>("/api/wh/location/treebymaterialstat/true"))!, t => t.Id == yard);
        Assert.Equal(["ChkScrBay1", "ChkScrBay2"], root.Children!.Select(c => c.Name).Order());
        // The per-location page gives the quantity at Bay1 alone, so A shows 6 of its 10.
        var atBay1 = await Items<AtLocation>(client, "/api/wh/material-name-list/materiallocationpage", new { page = 1, size = 10, locationId = bay1 });
        Assert.Equal([(a, 6m), (b, 8m)], atBay1.Select(x => (x.MaterialNameListId, x.StockNum)).Order());

        // 5 counted of 6 at Bay1 is a loss of 1; the batch counts a gain of 3 and an even count with 1 scrapped.
        Assert.True(await client.Post<bool>(AddCheck, new { realTimeSummaryId = SummaryOf(a), locationId = bay1, num = 5, remark = "count A" }));
        // Each batch entry is a separate count. The second entry counts A evenly at Bay2 (4 of 4)
        // and also scraps 1 there.
        Assert.True(await client.Post<bool>(BatchCheck, new object[] {
            new { realTimeSummaryId = SummaryOf(b), locationId = bay1, num = 11, remark = "gain B" },
            new { realTimeSummaryId = SummaryOf(a), locationId = bay2, num = 4, damageNum = 1, damageRemark = "broken bag" } }));
        // The page comes newest first: the batch's Bay2 entry, then its B entry, then the single
        // count.
        var checks = await Checks(client, "CHKS-");
        // BeforeNum and AfterNum are whole-material totals. The single count takes A from 10 to 9
        // (6 at Bay1 counted as 5), and the even Bay2 count then reads 9 to 9 with Lost 0.
        Assert.Equal([("CHKS-A", 9m, 9m, 0m, null), ("CHKS-B", 8m, 11m, null, 3m), ("CHKS-A", 10m, 9m, 1m, (decimal?)null)],
            checks.Select(c => (c.MCode, c.BeforeNum, c.AfterNum, c.Lost, c.Win)));
        // The latest count lists Bay2 at the counted 4, while StockAt below shows 3 there once the
        // scrap is taken out.
        Assert.Equal([(bay1, 5m), (bay2, 4m)], checks[0].LocationItems!.Select(l => (l.Id, l.Num)).Order());
        // The pattern match turns a null answer into default, so the comparison fails instead of
        // throwing.
        Assert.Equal((b, 11m, "gain B"), await client.GetFromJsonAsync<CheckRow>($"/api/wh/check-record/get?id={checks[1].Id}") is { } r ? (r.MaterialNameListId, r.AfterNum, r.Remark) : default);
        // The unpaged list holds rows of every material, so it is narrowed to A and B, which gives
        // three checks.
        Assert.Equal(3, (await client.Post<List<CheckRow>>("/api/wh/check-record/list", new { })).Count(c => c.MaterialNameListId == a || c.MaterialNameListId == b));

        // Stock follows the counts: A lost 1 at Bay1 and 1 was scrapped at Bay2; B gained 3.
        Assert.Equal((8m, 8m), await Stock(client, SummaryOf(a)) is { } sa ? (sa.Num, sa.AvailableNum) : default);
        Assert.Equal(11m, (await Stock(client, SummaryOf(b))).Num);
        Assert.Equal([(bay1, 5m), (bay2, 3m)], await StockAt(client, a));
        Assert.Equal([(bay1, 11m)], await StockAt(client, b));
        // The ledger is queried by A's summary, so only A's two counts appear, each showing 9 and
        // 9.
        Assert.Equal([(3, 9m, 9m), (3, 9m, 9m)], (await LedgerOf(client, SummaryOf(a), 3)).Select(l => (l.EventType, l.Num, l.AfterNum)));
        var scrap = Assert.Single(await Damages(client, new { page = 1, size = 10, mCode = "CHKS-A" }));
        // The scrap starts from the post-count total of 9, and taking out 1 leaves 8.
        Assert.Equal((2, 9m, 1m, 8m, "broken bag"), (scrap.State, scrap.BeforeNum, scrap.Num, scrap.AfterNum, scrap.Remark));
    }

    [Fact]
    public async Task Checks_refuse_bad_entries_roll_back_whole_batches_and_take_unstocked_locations_as_gains()
    {
        var client = factory.User(userId: 5121, projectId: 0);
        // The locations in this test are bare ids that were never created through the location
        // API.
        var x = await Stocked(client, "CHKR-X", 5, null, 0, (5121001, 5));
        var summary = SummaryOf(x);
        // The same code, D1000, comes back for a zero summary id, a negative count and an empty
        // batch.
        Assert.Equal("D1000", await Refusal(client, AddCheck, new { realTimeSummaryId = 0, locationId = 5121001, num = 1 }));
        Assert.Equal("D1000", await Refusal(client, AddCheck, new { realTimeSummaryId = summary, locationId = 5121001, num = -1 }));
        Assert.Equal("D1000", await Refusal(client, BatchCheck, Array.Empty<object>()));
        // One bad entry refuses the whole batch before anything is written.
        Assert.Equal("D1000", await Refusal(client, BatchCheck, new object[] {
            new { realTimeSummaryId = summary, locationId = 5121001, num = 3 }, new { realTimeSummaryId = summary, locationId = 5121001, num = -2 } }));
        // A scrap beyond the stock fails the later entry and rolls back the count already written.
        Assert.Equal("当前物资实时库存不足，无法进行废旧处理", await Refusal(client, BatchCheck, new object[] {
            new { realTimeSummaryId = summary, locationId = 5121001, num = 3 }, new { realTimeSummaryId = summary, locationId = 5121001, num = 3, damageNum = 99 } }));
        // The checks, the location stock and the summary all match their state before the batch,
        // so the count from its first entry did not survive.
        Assert.Empty(await Checks(client, "CHKR-X"));
        Assert.Equal([(5121001L, 5m)], await StockAt(client, x));
        Assert.Equal(5m, (await Stock(client, summary)).Num);

        // A count where the material has no stock is a gain of the whole count; an even count is a loss of 0.
        Assert.True(await client.Post<bool>(AddCheck, new { realTimeSummaryId = summary, locationId = 5121002, num = 2 }));
        Assert.True(await client.Post<bool>(AddCheck, new { realTimeSummaryId = summary, locationId = 5121001, num = 5 }));
        var checks = await Checks(client, "CHKR-X");
        // Newest first: the even count of 5 of 5 leaves 7 with a loss of 0, after the count of 2
        // at the empty location had raised 5 to 7, a gain of 2.
        Assert.Equal([(7m, 7m, 0m, null), (5m, 7m, null, (decimal?)2m)], checks.Select(c => (c.BeforeNum, c.AfterNum, c.Lost, c.Win)));
        // The gain entry lists both locations of the material, the newly stocked one included.
        Assert.Equal([(5121001L, 5m), (5121002L, 2m)], checks[1].LocationItems!.Select(l => (l.Id, l.Num)).Order());
        Assert.Equal(7m, (await Stock(client, summary)).Num);
        Assert.Empty(await DamageRows(client, x)); // no scrap without a damage quantity
    }

    [Fact]
    public async Task Scrap_is_registered_paged_confirmed_and_revoked_over_http()
    {
        var client = factory.User(userId: 5122, projectId: 0);
        var a = await Stocked(client, "SCRP-A", 10, 3, 0, (5122001, 10));
        var b = await Stocked(client, "SCRP-B", 6, null, 0, (5122002, 6));
        // locationDesc is a JSON string of location id and quantity pairs that says where the
        // scrapped quantity comes from.
        Assert.True(await client.Post<bool>(AddDamage, new { materialNameListId = a, num = 2, remark = "wet", locationDesc = "[{\"id\":5122001,\"num\":2}]" }));
        Assert.True(await client.Post<bool>(AddDamage, new { materialNameListId = b, num = 1, remark = "torn", locationDesc = "[{\"id\":5122002,\"num\":1}]" }));
        var page = await Damages(client, new { page = 1, size = 10, mCode = "SCRP-" });
        // Registering through adddamagerecord goes straight to state 2; the page lists B first
        // because it is newest first.
        Assert.Equal([("SCRP-B", 2, 6m, 1m, 5m), ("SCRP-A", 2, 10m, 2m, 8m)], page.Select(d => (d.MCode, d.State, d.BeforeNum, d.Num, d.AfterNum)));
        // locationIds narrows the page to records that take from 5122002, which leaves only B.
        Assert.Equal(["SCRP-B"], (await Damages(client, new { page = 1, size = 10, mCode = "SCRP-", locationIds = new[] { 5122002 } })).Select(d => d.MCode));
        // Registering takes the stock out at once and writes a scrap (4) entry to the ledger.
        Assert.Equal((8m, 8m), await Stock(client, SummaryOf(a)) is { } s ? (s.Num, s.AvailableNum) : default);
        Assert.Equal([(5122001L, 8m)], await StockAt(client, a));
        Assert.Equal([(4, 2m, 8m)], (await LedgerOf(client, SummaryOf(a), 4)).Select(l => (l.EventType, l.Num, l.AfterNum)));

        // Revoking marks the record, puts the stock back with a reverse (9) entry and drops it from the page.
        var wet = page[1].Id;
        Assert.True(await client.Post<bool>(Repeal, new { id = wet }));
        // The revoked record can still be read by id, and it shows state 3.
        Assert.Equal(3, (await client.GetFromJsonAsync<DamageRow>($"/api/wh/damage-record/get?id={wet}"))!.State);
        Assert.Equal(["SCRP-B"], (await Damages(client, new { page = 1, size = 10, mCode = "SCRP-" })).Select(d => d.MCode));
        Assert.Equal(10m, (await Stock(client, SummaryOf(a))).Num);
        // The reverse entry puts the 2 back, which brings A's total back to 10.
        Assert.Equal([(9, 2m, 10m)], (await LedgerOf(client, SummaryOf(a), 9)).Select(l => (l.EventType, l.Num, l.AfterNum)));
        Assert.Equal([(5122001L, 10m)], await StockAt(client, a));

        // A record waiting for confirmation holds a lock; confirming it takes the stock out and releases the lock.
        var c = await Stocked(client, "SCRP-C", 6, null, 2);
        // The record is written in state 1 through the plain set endpoint. Its lock is added
        // separately and tied to the record by originId with event type 4.
        Assert.True(await client.Post<bool>("/api/wh/damage-record/set", new { materialNameListId = c, beforeNum = 6, num = 2, afterNum = 4, state = 1, remark = "pending" }));
        var pending = Assert.Single(await DamageRows(client, c)).Id;
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { eventType = 4, originId = pending, materialNameListId = c, num = 2 }));
        Assert.Equal(1, Assert.Single(await Damages(client, new { page = 1, size = 10, mCode = "SCRP-C" })).State);
        // The photoUrl from the verify call ends up as the record's Attachment.
        Assert.True(await client.Post<bool>(Verify, new { id = pending, photoUrl = "scrap.jpg" }));
        Assert.Equal((2, "scrap.jpg"), (await DamageRows(client, c)).Select(d => (d.State, d.Attachment)).Single());
        Assert.DoesNotContain(await Items<Lock>(client, "/api/wh/lock-realtime/page", new { page = 1, size = 1000 }), l => l.OriginId == pending);
        // Confirming leaves 6 less 2, which is 4, and the lock of 2 is gone, so the available
        // quantity is also 4.
        Assert.Equal((4m, 4m, 0m), await Stock(client, SummaryOf(c)) is { } sc ? (sc.Num, sc.AvailableNum, sc.LockNum) : default);
    }

    [Fact]
    public async Task Scrap_refuses_bad_or_excess_quantities_and_pending_materials_and_repeats_are_no_ops()
    {
        var client = factory.User(userId: 5123, projectId: 0);
        // The material holds 3 with 1 locked, so 2 is available, and it has no location rows.
        var x = await Stocked(client, "SCRR-X", 3, null, 1);
        // A quantity of 0 is refused with D1000.
        Assert.Equal("D1000", await Refusal(client, AddDamage, new { materialNameListId = x, num = 0 }));
        const string notEnough = "当前物资实时库存不足，无法进行废旧处理";
        // The quantity of 3 equals the total but exceeds the 2 available, so the refusal goes by
        // the available quantity.
        Assert.Equal(notEnough, await Refusal(client, AddDamage, new { materialNameListId = x, num = 3 })); // 2 available, 1 locked
        Assert.Equal(notEnough, await Refusal(client, AddDamage, new { materialNameListId = 51239999, num = 1 })); // no summary
        // A record waiting for confirmation blocks new scrap of the material.
        Assert.True(await client.Post<bool>("/api/wh/damage-record/set", new { materialNameListId = x, beforeNum = 3, num = 1, afterNum = 2, state = 1 }));
        Assert.Equal("当前物资存在待确认记录，需要先处理才能进行废旧处理", await Refusal(client, AddDamage, new { materialNameListId = x, num = 1 }));
        var id = Assert.Single(await DamageRows(client, x)).Id;
        // Confirming twice takes the stock out once.
        Assert.True(await client.Post<bool>(Verify, new { id }));
        Assert.True(await client.Post<bool>(Verify, new { id }));
        // The record's 1 comes out of 3 only once, which leaves 2; a second take-out would have
        // left 1. LockNum ends at 0 after confirming.
        Assert.Equal((2m, 0m), await Stock(client, SummaryOf(x)) is { } s ? (s.Num, s.LockNum) : default);
        // Revoking twice writes one reverse entry; a revoked record cannot be confirmed.
        Assert.True(await client.Post<bool>(Repeal, new { id }));
        Assert.True(await client.Post<bool>(Repeal, new { id }));
        Assert.Single(await LedgerOf(client, SummaryOf(x), 9));
        // Confirming a revoked record is refused with a message in place of a code.
        Assert.Equal("废旧物料已撤销！", await Refusal(client, Verify, new { id }));
        Assert.Equal("D1000", await Refusal(client, Verify, new { id = 0 }));
        Assert.Equal("D1000", await Refusal(client, Repeal, new { id = 0 }));
        // An id that does not exist gives S5004 for confirm, revoke and delete alike, while id 0
        // gives D1000.
        Assert.Equal("S5004", await Refusal(client, Verify, new { id = 51239999 }));
        Assert.Equal("S5004", await Refusal(client, Repeal, new { id = 51239999 }));
        Assert.Equal("S5004", await client.Refused(HttpMethod.Delete, "/api/wh/damage-record/delete?id=51239999"));
        // More than a location holds is not taken from it: the scrap fails and nothing changes.
        var y = await Stocked(client, "SCRR-Y", 5, null, 0, (5123001, 2));
        // Only a non-success status is asserted here, whatever its code.
        Assert.False((await client.PostAsJsonAsync(AddDamage, new { materialNameListId = y, num = 3, locationDesc = "[{\"id\":5123001,\"num\":3}]" })).IsSuccessStatusCode);
        // The location, the summary and the damage rows are unchanged, so the failed scrap wrote
        // nothing.
        Assert.Equal([(5123001L, 2m)], await StockAt(client, y));
        Assert.Equal(5m, (await Stock(client, SummaryOf(y))).Num);
        Assert.Empty(await DamageRows(client, y));
    }

    [Fact]
    public async Task Scrap_topics_set_sync_and_delete_damage_records()
    {
        var client = factory.User(userId: 5124, projectId: 0);
        var x = await Stocked(client, "SCRT-X", 1, null, 0);
        // The app's own CAP publisher sends to topics that the app handles in the background, so
        // each step polls with Eventually.
        var cap = factory.Services.GetRequiredService<ICapPublisher>();
        // SingleOrDefault expects at most one record for the material, which lets Find detect both
        // the creation and the deletion.
        async Task<DamageRow?> Find() => (await DamageRows(client, x)).SingleOrDefault();
        // A Set message without an Id creates a record for the material.
        await cap.PublishAsync("RenneVik.Warehouse.DamageRecord:Set", new { MaterialNameListId = x, Num = 4m, State = 1, Remark = "by topic" });
        await HttpExtensions.Eventually(async () => await Find() != null);
        var id = (await Find())!.Id;
        const string result = "Chk.Test:DamageRecordSynced";
        // A Sync message names the record to change in BusinessId and the topic where the result
        // is published in ResultEventId.
        await cap.PublishAsync("RenneVik.Warehouse.DamageRecord:Sync",
            new { Id = 1, TableName = "DamageRecord", BusinessId = id, ResultEventId = result, Data = new { MaterialNameListId = x, Num = 6m } });
        await HttpExtensions.Eventually(async () => (await Find())?.Num == 6m);
        Assert.Equal("by topic", (await Find())!.Remark); // a sync leaves out the fields it leaves null
        // The result message is found in CAP's published table by its name and by content that
        // holds this record's BusinessId followed by a comma.
        await HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>($"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = '{result}' AND \"Content\" LIKE '%\"BusinessId\":{id},%'") == 1));
        // A Delete message carries only the record's Id; Find turning null shows that the record
        // is gone.
        await cap.PublishAsync("RenneVik.Warehouse.DamageRecord:Delete", new { Id = id });
        await HttpExtensions.Eventually(async () => await Find() == null);
    }
}
