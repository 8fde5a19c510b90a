/*
 * Exercises real-time stock over HTTP and messages. Material types and materials are created
 * through the API; stock summaries, locks, in-record pointers and per-location rows are then set
 * and read back. The ledger of real-time details is queried, then replayed by initstats into
 * summary costs, in-record pointers and monthly value statistics. Helpers combine API calls with
 * direct SQL through factory.Scalar, both to read back ids that the add routes do not return and
 * to seed locations, in-records, out-records, favourites and apply requests. Each test keeps to
 * its own user and id block (5103 to 5109), so rows in the shared database stay apart.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;

namespace Warehouse.Tests;

/// <summary>Real-time stock (summaries, locks, in-record pointers) and the stock ledger with its statistics.</summary>
[Collection(nameof(WarehouseCollection))]
public class RealTimeStockTests(WarehouseFactory factory)
{
    /// <summary>
    /// Each record mirrors only the JSON fields the asserts read; other fields in the responses are
    /// ignored during deserialisation.
    /// </summary>
    private record Summary(long Id, long ProjectId, long MaterialNameListId, decimal Num, decimal AvailableNum, decimal? PerPrice, decimal Cost,
        decimal TotalCost, decimal TotalInNum, decimal TotalOutNum, decimal TotalOutCost);
    private record LockVo(decimal Num, long? LocationId, string? LocationShowTxt);
    private record Stock(long Id, long MaterialNameListId, decimal Num, string? TypeName, string? LocationShowTxt, List<LockVo>? LockRealTimeVos);
    private record Lock(long Id, long? LocationId, long MaterialNameListId, decimal Num);
    private record Pointer(long MaterialNameListId, long InRecordId, decimal BalanceNum, decimal SinglePrice);
    private record Located(long MaterialId, long LocationId, decimal Num);
    private record EventLog(int EventType, string Name, decimal Num);
    private record ValueItem(string Name, decimal Num, decimal TotalValue);
    private record Named(string Value, decimal Text);
    private record Main(decimal TotalValue, decimal CurrentTotalValue, decimal InventoryValue, decimal OutboundValue, decimal ScrapValue);
    private record Analysis(Main MainStat, List<Named> MaterialValueStatItems, List<Named> RoutineStatItems, List<Named> RebarStatItems, List<Named> ConcreteStatItems);

    private const string SummaryPage = "/api/wh/real-time-summary/summarypage", SpecialPage = "/api/wh/real-time-summary/specialmaterialpage";
    /// <summary>
    /// Runs a statement only for its effect; the scalar it returns is discarded.
    /// </summary>
    private void Sql(string sql) => factory.Scalar<object>(sql);
    private long Id(string sql) => factory.Scalar<long>(sql);
    private long SummaryOf(long material) => Id($"SELECT id FROM wh_real_time_summary WHERE material_name_list_id = {material}");
    /// <summary>
    /// Wraps a synchronous database check in a Task so that HttpExtensions.Eventually, which polls
    /// async predicates, can retry it.
    /// </summary>
    private static Task Eventually(Func<bool> check) => HttpExtensions.Eventually(() => Task.FromResult(check()));
    /// <summary>
    /// The default body asks for page 1 with 1000 rows, which is meant to take in every row a test
    /// adds in this shared database.
    /// </summary>
    private static async Task<List<T>> Items<T>(HttpClient client, string url, object? body = null) =>
        (await client.Post<Paged<T>>(url, body ?? new { page = 1, size = 1000 })).Items;

    /// <summary>
    /// The add route answers only true, so the id is read back by name. The name must be unique in
    /// wh_material_type for the scalar query to be meaningful.
    /// </summary>
    private async Task<long> Type(HttpClient client, string name, long parentId = 0)
    {
        Assert.True(await client.Post<bool>("/api/wh/material-type/add", new { name, code = name, parentId }));
        return Id($"SELECT id FROM wh_material_type WHERE name = '{name}'");
    }

    private async Task<long> Material(HttpClient client, string code, long typeId, long projectId = 0)
    {
        // The code doubles as the lookup key, and the name is the code plus " name", which is the
        // form the statistics asserts later expect.
        Assert.True(await client.Post<bool>("/api/wh/material-name-list/set", new { projectId, code, name = code + " name", unitName = "t", materialTypeId = typeId }));
        return Id($"SELECT id FROM wh_material_name_list WHERE code = '{code}'");
    }

    /// <summary>A material with a summary set over HTTP (in the caller's project).</summary>
    private async Task<long> Stocked(HttpClient client, string code, long typeId, decimal num = 1)
    {
        var material = await Material(client, code, typeId);
        // Num and availableNum are set equal, so the whole quantity starts out available.
        Assert.True(await client.Post<bool>("/api/wh/real-time-summary/set", new { materialNameListId = material, num, availableNum = num }));
        return material;
    }

    /// <summary>The code of a 400 answer, else its message.</summary>
    private static async Task<string> Refusal(HttpClient client, string url, object body)
    {
        // Unlike the Refused extension, this reads the 400 body itself. The code is used when it
        // is a JSON string, and the message when code is null; the move route's text refusals are
        // matched through the message.
        var response = await client.PostAsJsonAsync(url, body);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = await response.Content.ReadFromJsonAsync<JsonElement>();
        return error.GetProperty("code").GetString() ?? error.GetProperty("message").GetString()!;
    }

    /// <summary>Set, Sync (with a published result) and Delete of one entity by message, each read back through its page route.</summary>
    private async Task TopicsRoundTrip(HttpClient client, string entity, string route, string key, long keyValue, string field)
    {
        var cap = factory.Services.GetRequiredService<ICapPublisher>();
        var topic = "RenneVik.Warehouse." + entity;
        // Message keys use C# property names, while the page's JSON uses camelCase, so Camel
        // lowercases the first letter before the property is read.
        string Camel(string name) => char.ToLowerInvariant(name[0]) + name[1..];
        async Task<JsonElement?> Find() => (await Items<JsonElement>(client, $"/api/wh/{route}/page"))
            .Where(x => x.GetProperty(Camel(key)).GetInt64() == keyValue).Select(x => (JsonElement?)x).FirstOrDefault();
        // The Set creates the row with field 4. The Sync then targets that row through BusinessId
        // and raises field to 6. The Delete removes the row, and the loop waits until Find no
        // longer sees it.
        await cap.PublishAsync(topic + ":Set", new Dictionary<string, object> { [key] = keyValue, [field] = 4m });
        await HttpExtensions.Eventually(async () => await Find() != null);
        var id = (await Find())!.Value.GetProperty("id").GetInt64();
        var result = $"Stk.Test:{entity}Synced"; // the sync's answer topic
        await cap.PublishAsync(topic + ":Sync",
            new { Id = 1, TableName = entity, BusinessId = id, ResultEventId = result, Data = new Dictionary<string, object> { [key] = keyValue, [field] = 6m } });
        await HttpExtensions.Eventually(async () => (await Find())?.GetProperty(Camel(field)).GetDecimal() == 6m);
        // The published answer is matched by its name and by BusinessId in its content. The
        // trailing comma in the pattern stops a longer id that starts with the same digits from
        // matching.
        await Eventually(() => factory.Scalar<long>($"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = '{result}' AND \"Content\" LIKE '%\"BusinessId\":{id},%'") == 1);
        await cap.PublishAsync(topic + ":Delete", new { Id = id });
        await HttpExtensions.Eventually(async () => await Find() == null);
    }

    [Fact]
    public async Task Stock_summaries_locks_pointers_and_moves_are_set_and_read_over_http()
    {
        var client = factory.User(userId: 5103, projectId: 5103); // summaries take the caller's project; locks are read by material
        var metal = await Type(client, "StkMetal");
        var barType = await Type(client, "StkBar", metal);
        var bar = await Material(client, "STK-BAR", barType);
        var pipe = await Stocked(client, "STK-PIPE", metal, 3);
        // The locations are inserted directly. Bay1 under StkYard produces the path StkYard\Bay1
        // that the summary page shows.
        Sql("INSERT INTO wh_location (id, project_id, parent_id, state, name) VALUES (5103001, 0, 0, 1, 'StkYard'), (5103002, 0, 5103001, 1, 'Bay1')");
        // locationDesc is a JSON list of location ids and quantities. The page renders each entry
        // as its path followed by the quantity in parentheses, here StkYard\Bay1(10).
        Assert.True(await client.Post<bool>("/api/wh/real-time-summary/set",
            new { materialNameListId = bar, num = 10, availableNum = 8, lockNum = 2, locationDesc = "[{\"id\":5103002,\"num\":10}]" }));
        // One lock names Bay1 and the other names no location. The page shows the first with its
        // path and a two-decimal amount, and gives the second no text.
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { eventType = 7, originId = 1, locationId = 5103002, materialNameListId = bar, num = 2 }));
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { eventType = 2, originId = 2, materialNameListId = bar, num = 1 }));
        Assert.Equal(2, (await Items<Lock>(client, "/api/wh/lock-realtime/page")).Count(l => l.MaterialNameListId == bar));
        // The summary page names the type, the location path and each lock's location.
        var stock = Assert.Single(await Items<Stock>(client, SummaryPage, new { page = 1, size = 10, keyWord = "STK-BAR" }));
        Assert.Equal(("StkBar", "StkYard\\Bay1(10)"), (stock.TypeName, stock.LocationShowTxt));
        Assert.Equal(["StkYard\\Bay1(2.00)", null], stock.LockRealTimeVos!.OrderByDescending(l => l.Num).Select(l => l.LocationShowTxt));
        // A type filter takes in its sub-types.
        Assert.Equal([bar, pipe], (await Items<Stock>(client, SummaryPage, new { page = 1, size = 10, keyWord = "STK-", materialTypeId = metal })).Select(x => x.MaterialNameListId).Order());
        Assert.Equal([bar], (await Items<Stock>(client, SummaryPage, new { page = 1, size = 10, keyWord = "STK-", materialTypeId = barType })).Select(x => x.MaterialNameListId));
        var pipeId = (await Items<Summary>(client, "/api/wh/real-time-summary/page")).Single(s => s.MaterialNameListId == pipe).Id;
        // Sending the summary's own id makes this set an update, raising pipe's Num from 3 to 5.
        Assert.True(await client.Post<bool>("/api/wh/real-time-summary/set", new { id = pipeId, materialNameListId = pipe, num = 5, availableNum = 5 }));
        Assert.Equal(5m, (await client.GetFromJsonAsync<Summary>($"/api/wh/real-time-summary/get?id={pipeId}"))!.Num);
        Assert.True(await client.Post<bool>("/api/wh/real-in-record-pointer/set", new { materialNameListId = bar, inRecordId = 5103100, balanceNum = 5, singlePrice = 2 }));
        Assert.True(await client.Post<bool>("/api/wh/real-in-record-pointer/set", new { materialNameListId = pipe, inRecordId = 5103101, balanceNum = 3, singlePrice = 4 }));
        var pointers = (await Items<Pointer>(client, "/api/wh/real-in-record-pointer/page")).Where(p => p.MaterialNameListId == bar || p.MaterialNameListId == pipe);
        Assert.Equal([(5103100L, 5m), (5103101L, 3m)], pointers.Select(p => (p.InRecordId, p.BalanceNum)).Order());
        // A move drains the sources in order into the target.
        Assert.True(await client.Post<bool>("/api/wh/real-time-location/set", new { materialId = bar, locationId = 5103002, num = 4 }));
        Assert.True(await client.Post<bool>("/api/wh/real-time-location/set", new { materialId = bar, locationId = 5103003, num = 6 }));
        // Worked numbers: bar has 4 at 5103002 and 6 at 5103003. Moving 7 takes all 4 from the
        // first source and 3 from the second, leaving 3 at 5103003 and a new row of 7 at 5103004.
        // The emptied row no longer appears in the list.
        Assert.True(await client.Post<bool>("/api/wh/real-time-summary/move",
            new { id = SummaryOf(bar), fromLocationIds = new[] { 5103002, 5103003 }, toLocations = new[] { new { id = 5103004, num = 7 } } }));
        var located = (await client.Post<List<Located>>("/api/wh/real-time-location/list", new { })).Where(l => l.MaterialId == bar);
        Assert.Equal([(5103003L, 3m), (5103004L, 7m)], located.Select(l => (l.LocationId, l.Num)).Order());
    }

    [Fact]
    public async Task Summary_pages_filter_by_favourites_recent_use_and_the_callers_project()
    {
        var client = factory.User(userId: 5104, projectId: 0);
        var type = await Type(client, "StkFav");
        var (a, b, c) = (await Stocked(client, "STK-FAV-A", type), await Stocked(client, "STK-FAV-B", type), await Stocked(client, "STK-FAV-C", type));
        // Favourites are the caller's collection rows of the page's kind (1 stocking, 0 apply).
        Sql($"INSERT INTO wh_collection (id, material_id, type, create_by, create_time) VALUES (5104001, {a}, 1, 5104, now()), (5104002, {b}, 0, 5104, now()), (5104003, {c}, 1, 9, now())");
        Assert.Equal([a], (await Items<Stock>(client, SummaryPage, new { page = 1, size = 10, isMyCollection = true })).Select(x => x.MaterialNameListId));
        Assert.Equal([b], (await Items<Stock>(client, SpecialPage, new { page = 1, size = 10, isMyCollection = true, isApplyTask = true })).Select(x => x.MaterialNameListId));
        // Without isApplyTask the special page takes the type-1 favourites, which is only a for
        // this user. Page 2 of size 1 therefore lies past them, and both the items and the total
        // come back as 0.
        var past = await client.Post<Paged<Stock>>(SpecialPage, new { page = 2, size = 1, isMyCollection = true });
        Assert.Equal((0, 0), (past.Items.Count, past.Total)); // a page past the favourites is empty
        // Recently used: the caller's purchase (2) or apply (1) requests in the caller's project, the latest first.
        Sql("INSERT INTO wh_apply_list (id, is_collect, auto_pass, project_id, month, material_name_list_id, apply_num, apply_type, apply_state, apply_clicked, out_counted, create_user_id, create_time) VALUES " +
            $"(5104001, false, 0, 0, 0, {a}, 1, 2, 0, 0, 0, '5104', now() - interval '1 day'), (5104002, false, 0, 0, 0, {c}, 1, 2, 0, 0, 0, '5104', now()), " +
            $"(5104003, false, 0, 0, 0, {b}, 1, 1, 0, 0, 0, '5104', now()), (5104004, false, 0, 9, 0, {b}, 1, 2, 0, 0, 0, '5104', now())");
        Assert.Equal([c, a], (await Items<Stock>(client, SpecialPage, new { page = 1, size = 10, isRecentlyUsed = true })).Select(x => x.MaterialNameListId));
        Assert.Equal([b], (await Items<Stock>(client, SpecialPage, new { page = 1, size = 10, isRecentlyUsed = true, isApplyTask = true })).Select(x => x.MaterialNameListId));
        // Another project's caller sees none of these summaries.
        Assert.Empty(await Items<Stock>(factory.User(userId: 5104, projectId: 5104), SummaryPage, new { page = 1, size = 10, keyWord = "STK-FAV" }));
    }

    [Fact]
    public async Task Moves_deletes_and_updates_follow_the_stock_rules()
    {
        var client = factory.User(userId: 5105, projectId: 0);
        var material = await Stocked(client, "STK-MOVE", await Type(client, "StkMove"), 5);
        var id = SummaryOf(material);
        const string move = "/api/wh/real-time-summary/move";
        // Builds a single destination at location 5105009 that receives num.
        object To(decimal num) => new[] { new { id = 5105009, num } };
        // The refusals in order: a body with no ids, a source id of 0, a destination of 0, an
        // unknown summary id, a summary with no stock at the source, and a request for 3 when the
        // source holds only 2.
        Assert.Equal("BadRequest", await Refusal(client, move, new { id = 0 }));
        Assert.Equal("移出地不能为空或数据有误", await Refusal(client, move, new { id, fromLocationIds = new[] { 0 }, toLocations = To(1) }));
        Assert.Equal("移入地不能为空或数据有误", await Refusal(client, move, new { id, fromLocationIds = new[] { 5105001 }, toLocations = To(0) }));
        Assert.Equal("NoFoundData", await Refusal(client, move, new { id = id + 100000, fromLocationIds = new[] { 5105001 }, toLocations = To(1) }));
        Assert.Equal("物资库存信息不存在！", await Refusal(client, move, new { id, fromLocationIds = new[] { 5105001 }, toLocations = To(1) }));
        Assert.True(await client.Post<bool>("/api/wh/real-time-location/set", new { materialId = material, locationId = 5105001, num = 2 }));
        Assert.Equal("可用库存不足", await Refusal(client, move, new { id, fromLocationIds = new[] { 5105001 }, toLocations = To(3) }));
        // A lock update leaves out the fields the request leaves null (here the location).
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { eventType = 7, originId = 1, locationId = 5105001, materialNameListId = material, num = 2 }));
        var lockId = Id($"SELECT id FROM wh_lock_realtime WHERE material_name_list_id = {material}");
        // This update omits locationId; the get afterwards still shows 5105001, with Num now 3.
        Assert.True(await client.Post<bool>("/api/wh/lock-realtime/set", new { id = lockId, eventType = 7, originId = 1, materialNameListId = material, num = 3 }));
        Assert.Equal((5105001L, 3m), await client.GetFromJsonAsync<Lock>($"/api/wh/lock-realtime/get?id={lockId}") is { } l ? (l.LocationId, l.Num) : default);
        // Deletes refuse unknown rows, each with its own code; a missing summary reads as no content.
        Assert.Equal("NoFoundData", await client.Refused(HttpMethod.Delete, $"/api/wh/real-time-summary/delete?id={id + 100000}"));
        Assert.Equal("D1005", await client.Refused(HttpMethod.Delete, "/api/wh/lock-realtime/delete?id=5105999"));
        Assert.Equal("D0009", await client.Refused(HttpMethod.Delete, "/api/wh/real-in-record-pointer/delete?id=5105999"));
        // Deleting the real summary answers true. A get for it then answers 204 rather than an
        // error.
        Assert.True(await (await client.DeleteAsync($"/api/wh/real-time-summary/delete?id={id}")).Content.ReadFromJsonAsync<bool>());
        Assert.Equal(HttpStatusCode.NoContent, (await client.GetAsync($"/api/wh/real-time-summary/get?id={id}")).StatusCode);
    }

    [Fact]
    public async Task Stock_topics_set_sync_and_delete_summaries_locks_and_pointers()
    {
        var client = factory.User(userId: 5106, projectId: 0);
        var material = await Material(client, "STK-TOPIC", await Type(client, "StkTopic"));
        // Each entity is keyed by the material id. Pointers change BalanceNum, while summaries and
        // locks change Num.
        await TopicsRoundTrip(client, "RealTimeSummary", "real-time-summary", "MaterialNameListId", material, "Num");
        await TopicsRoundTrip(client, "LockRealtime", "lock-realtime", "MaterialNameListId", material, "Num");
        await TopicsRoundTrip(client, "RealInRecordPointer", "real-in-record-pointer", "MaterialNameListId", material, "BalanceNum");
    }

    /// <summary>
    /// Seeds an in-record row directly: num units at price, with can_refund_num equal to num and
    /// location_desc placing all of them at location 1. hoursAgo sets create_time, which orders a
    /// test's in-records in time.
    /// </summary>
    private void InRecord(long id, long material, int num, int price, int hoursAgo) => Sql(
        "INSERT INTO wh_in_record (id, project_id, material_name_list_id, num, after_num, can_refund_num, type, print_times, op_type, is_delete, order_id, in_date, create_time, modify_time, single_price, location_desc) " +
        $"VALUES ({id}, 0, {material}, {num}, 0, {num}, 0, 0, 0, 0, 0, now(), now() - interval '{hoursAgo} hour', now(), {price}, '[{{\"id\":1,\"num\":{num}}}]')");

    /// <summary>
    /// Records a ledger event on the material's summary. In these tests eventType 1 refers to an
    /// in-record and 2 to an out-record, and originId names that record.
    /// </summary>
    private async Task Detail(HttpClient client, long material, int eventType, long originId, int num) =>
        Assert.True(await client.Post<bool>("/api/wh/real-time-detail/set", new { summaryId = SummaryOf(material), eventType, originId, num }));

    [Fact]
    public async Task Ledger_details_are_queried_and_initstats_recomputes_summaries_and_statistics()
    {
        var client = factory.User(userId: 5107, projectId: 0); // ledger rows carry no project, so the materials sit in project 0
        var type = await Type(client, "StkLedger");
        var (sand, gravel) = (await Stocked(client, "STK-L-SAND", type, 99), await Stocked(client, "STK-L-GRAVEL", type, 99));
        InRecord(5107001, sand, 10, 3, 2); InRecord(5107002, sand, 5, 6, 1); InRecord(5107003, gravel, 4, 2, 1);
        await Detail(client, sand, 1, 5107001, 10); await Detail(client, sand, 1, 5107002, 5); await Detail(client, gravel, 1, 5107003, 4);
        const string query = "/api/wh/real-time-detail/query";
        // Querying by summary id returns both of sand's in-events. Filtering by event type 2
        // returns none, and so does a createTime a month back.
        Assert.Equal([5m, 10m], (await Items<EventLog>(client, query, new { page = 1, size = 10, id = SummaryOf(sand) })).Select(d => d.Num).Order());
        Assert.Empty(await Items<EventLog>(client, query, new { page = 1, size = 10, id = SummaryOf(sand), eventType = 2 }));
        Assert.Empty(await Items<EventLog>(client, query, new { page = 1, size = 10, id = SummaryOf(sand), createTime = DateTime.Now.AddMonths(-1) }));
        // By type, startTime now returns all three in-events of this test, while startTime a day
        // earlier returns none.
        var log = await Items<EventLog>(client, "/api/wh/real-time-detail/geteventlogbytype", new { page = 1, size = 1000, type = 1, startTime = DateTime.Now });
        Assert.Equal([4m, 5m, 10m], log.Where(e => e.Name.StartsWith("STK-L-")).Select(e => e.Num).Order());
        Assert.Empty(await Items<EventLog>(client, "/api/wh/real-time-detail/geteventlogbytype", new { page = 1, size = 10, type = 1, startTime = DateTime.Now.AddDays(-1) }));

        // Replaying the in-records: 10 at 3 and 5 at 6 give 15 worth 60 at an average price of 4.
        Assert.True(await client.Post<bool>("/api/wh/real-time-detail/initstats", new { }));
        // Num and AvailableNum become 15, replacing the 99 set by Stocked. PerPrice is 60 / 15 =
        // 4, and Cost, TotalCost and TotalInNum follow the replayed in-records.
        var summary = await client.GetFromJsonAsync<Summary>($"/api/wh/real-time-summary/get?id={SummaryOf(sand)}");
        Assert.Equal((15m, 15m, 4m, 60m, 60m, 15m), (summary!.Num, summary.AvailableNum, summary.PerPrice, summary.Cost, summary.TotalCost, summary.TotalInNum));
        var analysis = await client.GetFromJsonAsync<Analysis>("/api/wh/real-value-time-stat/inventoryanalysis/100");
        Assert.Contains(new Named("STK-L-SAND name", 60m), analysis!.MaterialValueStatItems);
        // Gravel had 4 units in at price 2, which gives a value of 8.
        Assert.Contains(new Named("STK-L-GRAVEL name", 8m), analysis.MaterialValueStatItems);
        var items = await Items<ValueItem>(client, "/api/wh/real-value-time-stat/detailitems", new { page = 1, size = 10, type = 1, keyWord = "STK-L-" });
        Assert.Equal([("STK-L-GRAVEL name", 4m, 8m), ("STK-L-SAND name", 15m, 60m)], items.Select(i => (i.Name, i.Num, i.TotalValue)).Order());
        // The export answers with an xlsx workbook. Its bytes start with PK because that format is
        // a zip archive.
        var export = await client.PostAsJsonAsync("/api/wh/real-value-time-stat/exportdetailitems", new { page = 1, size = 10, type = 1, keyWord = "STK-L-" });
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.Content.Headers.ContentType?.MediaType);
        Assert.Equal("PK"u8.ToArray(), (await export.Content.ReadAsByteArrayAsync())[..2]);
    }

    [Fact]
    public async Task Initstats_costs_outs_first_in_first_out_and_fills_every_material_of_a_project()
    {
        var client = factory.User(userId: 5108, projectId: 0);
        var type = await Type(client, "StkFifo");
        // The summary is created with 0, so every figure checked afterwards comes from the
        // initstats replay.
        var pipe = await Stocked(client, "STK-F-PIPE", type, 0);
        InRecord(5108001, pipe, 10, 3, 2); InRecord(5108002, pipe, 5, 6, 1);
        // One out-record of 12 units, referred to below by its ledger event of type 2.
        Sql("INSERT INTO wh_out_record (id, project_id, material_name_list_id, num, total_back_num, after_num, total_price, type, is_delete, month, op_type, order_id, create_time, location_desc) " +
            $"VALUES (5108003, 0, {pipe}, 12, 0, 0, 0, 0, 0, 0, 0, 0, now(), '[{{\"id\":1,\"num\":12}}]')");
        await Detail(client, pipe, 1, 5108001, 10); await Detail(client, pipe, 1, 5108002, 5); await Detail(client, pipe, 2, 5108003, 12);
        await Detail(client, pipe, 1, 5108999, 50); // its in-record does not exist: skipped
        var lone = await Material(client, "STK-F-LONE", type, projectId: 5108); // a material of another project with no ledger
        Assert.True(await client.Post<bool>("/api/wh/real-time-detail/initstats", new { }));
        // Out 12 = 10 at 3 + 2 at 6 = 42, leaving 3 worth 18; the pointer moves on to the second in-record.
        var summary = await client.GetFromJsonAsync<Summary>($"/api/wh/real-time-summary/get?id={SummaryOf(pipe)}");
        // TotalCost keeps the full input of 60, while TotalOutNum is 12 and TotalOutCost is 42.
        Assert.Equal((3m, 18m, 60m, 12m, 42m), (summary!.Num, summary.Cost, summary.TotalCost, summary.TotalOutNum, summary.TotalOutCost));
        var pointer = Assert.Single(await Items<Pointer>(client, "/api/wh/real-in-record-pointer/page"), p => p.MaterialNameListId == pipe);
        // The pointer rests on the second in-record, with 3 of its 5 units left at price 6.
        Assert.Equal((5108002L, 3m, 6m), (pointer.InRecordId, pointer.BalanceNum, pointer.SinglePrice));
        Assert.Contains(new Named("STK-F-PIPE name", 42m), (await client.GetFromJsonAsync<Analysis>("/api/wh/real-value-time-stat/inventoryanalysis/100"))!.RoutineStatItems);
        // Each outbound list holds this month's rows of its own kind; the main figures add up every material's row of the month.
        Sql($"UPDATE wh_material_name_list SET is_rebar = 1 WHERE id = {pipe}");
        // The lone row is dated to the previous month, so neither the outbound lists nor the month
        // sums below include it.
        Sql("INSERT INTO wh_real_value_time_stat (id, project_id, material_name_list_id, outbound_value, month) " +
            $"VALUES (5108004, 0, {lone}, 5, date_trunc('month', now()) - interval '1 month')");
        var analysis = (await client.GetFromJsonAsync<Analysis>("/api/wh/real-value-time-stat/inventoryanalysis/100"))!;
        static string Names(List<Named> items) => string.Join(",", items.Select(i => i.Value).Where(n => n.StartsWith("STK-F-")));
        Assert.Equal(("STK-F-PIPE name", "", ""), (Names(analysis.RebarStatItems), Names(analysis.RoutineStatItems), Names(analysis.ConcreteStatItems)));
        // The expected main figures are this month's column sums taken from the table itself. They
        // are compared as text with the API's values, each formatted to two decimals.
        var sums = factory.Scalar<string>("SELECT concat_ws(' ', sum(total_value), sum(current_total_value), sum(inventory_value), sum(outbound_value), sum(scrap_value)) " +
            "FROM wh_real_value_time_stat WHERE date_trunc('month', month) = date_trunc('month', now())");
        Assert.Equal(sums, string.Join(' ', new[] { analysis.MainStat.TotalValue, analysis.MainStat.CurrentTotalValue, analysis.MainStat.InventoryValue, analysis.MainStat.OutboundValue, analysis.MainStat.ScrapValue }.Select(v => v.ToString("0.00"))));
        // Type 0 shows what came in over time, type 1 what is in stock now.
        var total = Assert.Single(await Items<ValueItem>(client, "/api/wh/real-value-time-stat/detailitems", new { page = 1, size = 10, type = 0, keyWord = "STK-F-PIPE" }));
        Assert.Equal((15m, 60m), (total.Num, total.TotalValue));
        // A caller in project 5108 sees only lone, which initstats gave a summary with Num 0 even
        // though it has no ledger rows.
        var stock = Assert.Single(await Items<Stock>(factory.User(userId: 5108, projectId: 5108), SummaryPage, new { page = 1, size = 10, keyWord = "STK-F-" }));
        Assert.Equal((lone, 0m), (stock.MaterialNameListId, stock.Num));
        // Deletes of an unknown detail or an unknown value-stat row are both refused with
        // DataNotExist.
        Assert.Equal("DataNotExist", await client.Refused(HttpMethod.Delete, "/api/wh/real-time-detail/delete?id=5108999"));
        Assert.Equal("DataNotExist", await client.Refused(HttpMethod.Delete, "/api/wh/real-value-time-stat/delete?id=5108999"));
    }

    [Fact]
    public async Task Ledger_topics_set_sync_and_delete_details_and_value_stats_and_collect_material_stats()
    {
        var client = factory.User(userId: 5109, projectId: 0);
        var material = await Material(client, "STK-T-STAT", await Type(client, "StkStat"));
        // A fixed summary id, 5109001, keys the detail rows of this round trip.
        await TopicsRoundTrip(client, "RealTimeDetail", "real-time-detail", "SummaryId", 5109001, "Num");
        await TopicsRoundTrip(client, "RealValueTimeStat", "real-value-time-stat", "MaterialNameListId", material, "CurrentTotalValue");
        const string collect = "RenneVik.Warehouse.RealValueTimeStat:CollectMaterialStat";
        // CollectMaterialStat is published with a null payload. The test waits only until
        // cap.received records the message with status Succeeded.
        await factory.Services.GetRequiredService<ICapPublisher>().PublishAsync<object?>(collect, null);
        await Eventually(() => factory.Scalar<long>($"SELECT COUNT(*) FROM cap.received WHERE \"Name\" = '{collect}' AND \"StatusName\" = 'Succeeded'") >= 1);
    }
}
