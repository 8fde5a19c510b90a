/*
 * Drives the warehouse API end to end, over HTTP and through the CAP message bus. It covers
 * storage locations and their tree, the stock held at each location, tags, and per-user material
 * favourites. Each test gets a client from the shared factory and builds its own data under names
 * or ids with a distinct prefix (cat2-, 920xxx, 930xxx). It then reads the results back through
 * list, tree, page or get routes, and every filter narrows to that test's own rows. Message-driven
 * steps publish through the registered ICapPublisher and poll with HttpExtensions.Eventually,
 * because their handlers run asynchronously.
 */
using System.Net;
using System.Net.Http.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Request;
using RenneVik.Warehouse;
using RenneVik.Warehouse.DataEntity.Dtos;
using RenneVik.Warehouse.Request;

namespace Warehouse.Tests;

/// <summary>
/// Tests in one xUnit collection do not run in parallel with each other, but they can still see
/// each other's rows, so each test matches only its own names and ids.
/// </summary>
[Collection(nameof(WarehouseCollection))]
public class LocationTagCollectionTests(WarehouseFactory factory)
{
    /// <summary>
    /// State is read as a number: the asserts use 1 for enabled and 0 for disabled. Children is
    /// nullable because a leaf comes back with no list at all, as the Rack2 check shows.
    /// </summary>
    private record Node(long Id, string Name, int State, long ParentId, List<Node>? Children);
    private record Stock(long Id, long MaterialId, long LocationId, decimal Num);
    private record Item(long Id, string? Name, decimal Num);
    private record Desc(long Value, List<Item> Text);
    private record Tag(long Id, string? Name);
    private record Fav(long Id, long MaterialId, int Type, long CreateBy);

    private static async Task<List<Node>> Locations(HttpClient c) => await c.Post<List<Node>>("/api/wh/location/list", new { });

    /// <summary>
    /// The add route answers only true, so the new id is found by listing every location and
    /// matching parent and name (parent 0 means top level). Single fails the test if that name
    /// appears twice under the parent.
    /// </summary>
    private static async Task<long> Add(HttpClient c, long parent, string name)
    {
        Assert.True(await c.Post<bool>("/api/wh/location/add", new { key = parent, value = name }));
        return (await Locations(c)).Single(l => l.ParentId == parent && l.Name == name).Id;
    }

    /// <summary>
    /// The url parameter lets one lookup read the plain tree, the enabled-only tree or the
    /// material-stat tree. The result is null when the named root is not in the chosen tree.
    /// </summary>
    private static async Task<Node?> Root(HttpClient c, string name, string url = "/api/wh/location/tree") =>
        (await c.GetFromJsonAsync<List<Node>>(url))!.SingleOrDefault(n => n.Name == name);

    /// <summary>
    /// Lists all located stock and keeps only the given materials, so rows written by other tests
    /// do not change counts or sums.
    /// </summary>
    private static async Task<List<Stock>> Stocks(HttpClient c, params long[] materials) =>
        (await c.Post<List<Stock>>("/api/wh/real-time-location/list", new { })).Where(s => materials.Contains(s.MaterialId)).ToList();

    /// <summary>
    /// Reads the boolean body without checking the status code. Deletes that should fail go through
    /// Refused instead.
    /// </summary>
    private static async Task<bool> Delete(HttpClient c, string url) => await (await c.DeleteAsync(url)).Content.ReadFromJsonAsync<bool>();

    [Fact]
    public async Task Locations_are_added_nested_and_read_back_as_a_tree_full_names_and_states()
    {
        var c = factory.User();
        var root = await Add(c, 0, "cat2-WH");
        var rack1 = await Add(c, root, "Rack1");
        var rack2 = await Add(c, root, "Rack2");
        var shelf = await Add(c, rack1, "Shelf3");

        var tree = (await Root(c, "cat2-WH"))!;
        Assert.Equal(["Rack1", "Rack2"], tree.Children!.Select(n => n.Name).Order());
        Assert.Equal(shelf, Assert.Single(tree.Children!.Single(n => n.Id == rack1).Children!).Id);
        Assert.Null(tree.Children!.Single(n => n.Id == rack2).Children); // leaves carry no list

        // This route is a GET that carries a JSON body. Each id in an entry's text comes back
        // named by its full path with backslash separators, and an id matching no location, such
        // as -5, is named unknown.
        var response = await c.SendAsync(new HttpRequestMessage(HttpMethod.Get, "/api/wh/location/location-desc")
        {
            Content = JsonContent.Create(new[] { new { value = 1, text = new[] { new { id = shelf }, new { id = rack2 }, new { id = -5L } } } }),
        });
        var desc = Assert.Single((await response.Content.ReadFromJsonAsync<List<Desc>>())!);
        Assert.Equal(["cat2-WH\\Rack1\\Shelf3", "cat2-WH\\Rack2", "unknown"], desc.Text.Select(t => t.Name));

        // Disabling a location disables its subtree; the enabled tree then leaves it out.
        Assert.True(await c.Post<bool>("/api/wh/location/state", new { key = rack1, value = false }));
        // The enabled-only tree drops Rack1 together with Shelf3 under it, which leaves Rack2 as
        // the root's single child.
        Assert.Equal(rack2, Assert.Single((await Root(c, "cat2-WH", "/api/wh/location/tree/true"))!.Children!).Id);
        // The material-stat tree keeps disabled nodes and reports each node's own state: the root
        // stays 1 while Rack1 and Shelf3 read 0.
        var stat = (await Root(c, "cat2-WH", "/api/wh/location/treebymaterialstat"))!;
        var statRack1 = stat.Children!.Single(n => n.Id == rack1);
        Assert.Equal((1, 0, 0), (stat.State, statRack1.State, Assert.Single(statRack1.Children!).State));
        Assert.Null(await Root(c, "cat2-WH", "/api/wh/location/treebymaterialstat/false")); // its root is enabled
    }

    [Fact]
    public async Task Stock_is_set_paged_and_moved_with_its_location()
    {
        var c = factory.User();
        var yard = await Add(c, 0, "cat2-Yard");
        var a = await Add(c, yard, "A");
        var b = await Add(c, yard, "B");
        // Material 920001 ends up with 5 at A and 2 at B, and 920002 with 3 at A only; this sets
        // up the merge checked below.
        Assert.True(await c.Post<bool>("/api/wh/real-time-location/set", new { materialId = 920001, locationId = a, num = 5 }));
        Assert.True(await c.Post<bool>("/api/wh/real-time-location/set", new { materialId = 920002, locationId = a, num = 3 }));
        Assert.True(await c.Post<bool>("/api/wh/real-time-location/set", new { materialId = 920001, locationId = b, num = 2 }));
        var page = await c.Post<Paged<Stock>>("/api/wh/real-time-location/page", new { page = 1, size = 500 });
        Assert.Equal(3, page.Items.Count(s => s.MaterialId is 920001 or 920002));

        // Moving A to B empties A and adds each material's stock to what B already holds.
        Assert.True(await c.Post<bool>("/api/wh/location/move", new { key = a, value = b }));
        // Worked numbers: 920001 had 5 at A and 2 at B, so B now holds 7. 920002 had only 3 at A,
        // so B gains a row of 3. Order sorts the tuples by material id before the comparison.
        var stocks = await Stocks(c, 920001, 920002);
        Assert.All(stocks, s => Assert.Equal(b, s.LocationId));
        Assert.Equal([(920001L, 7m), (920002L, 3m)], stocks.Select(s => (s.MaterialId, s.Num)).Order());
    }

    [Fact]
    public async Task Location_rules_refuse_blank_duplicate_unknown_and_equal_ids_and_cascade_only_disabling()
    {
        var c = factory.User();
        // An empty name is refused with the Parameter code.
        Assert.Equal("Parameter", await c.Refused(HttpMethod.Post, "/api/wh/location/add", new { key = 0, value = "" }));
        var root = await Add(c, 0, "cat2-Rules");
        var bin = await Add(c, root, "Bin");
        var other = await Add(c, 0, "cat2-Rules2");
        // Names need only be unique among siblings: a second Bin under root is refused with Exist.
        Assert.Equal("Exist", await c.Refused(HttpMethod.Post, "/api/wh/location/add", new { key = root, value = "Bin" }));
        await Add(c, other, "Bin"); // the same name under another parent is allowed

        // A body with no key is a Parameter error, while a well-formed key that matches no
        // location gives NotFound.
        Assert.Equal("Parameter", await c.Refused(HttpMethod.Post, "/api/wh/location/state", new { }));
        Assert.Equal("NotFound", await c.Refused(HttpMethod.Post, "/api/wh/location/state", new { key = 920999, value = false }));
        Assert.True(await c.Post<bool>("/api/wh/location/state", new { key = root, value = true })); // unchanged
        Assert.True(await c.Post<bool>("/api/wh/location/state", new { key = root, value = false }));
        Assert.True(await c.Post<bool>("/api/wh/location/state", new { key = root, value = true }));
        var states = (await Locations(c)).Where(l => l.Id == root || l.Id == bin).ToDictionary(l => l.Id, l => l.State);
        Assert.Equal((1, 0), (states[root], states[bin])); // enabling restores only the node itself

        // A target of 0 is a Parameter error. A target equal to the source gets NotFound, the same
        // code as a target that does not exist.
        Assert.Equal("Parameter", await c.Refused(HttpMethod.Post, "/api/wh/location/move", new { key = root, value = 0 }));
        Assert.Equal("NotFound", await c.Refused(HttpMethod.Post, "/api/wh/location/move", new { key = root, value = root }));
        Assert.Equal("NotFound", await c.Refused(HttpMethod.Post, "/api/wh/location/move", new { key = root, value = 920999 }));
        Assert.True(await c.Post<bool>("/api/wh/location/move", new { key = bin, value = other })); // nothing stored: nothing moves
    }

    [Fact]
    public async Task Stock_set_updates_a_known_row_and_stock_delete_refuses_a_missing_one()
    {
        var c = factory.User();
        // A set without an id inserts a row. Passing that row's id to the next set updates the
        // same row instead of adding a second one, as the Single and the unchanged id confirm.
        Assert.True(await c.Post<bool>("/api/wh/real-time-location/set", new { materialId = 920003, locationId = 1, num = 4 }));
        var row = Assert.Single(await Stocks(c, 920003));
        Assert.True(await c.Post<bool>("/api/wh/real-time-location/set", new { id = row.Id, materialId = 920003, locationId = 2, num = 6 }));
        var updated = Assert.Single(await Stocks(c, 920003));
        Assert.Equal((row.Id, 2L, 6m), (updated.Id, updated.LocationId, updated.Num));
        Assert.True(await Delete(c, $"/api/wh/real-time-location/delete?id={row.Id}"));
        // A second delete of the same id is refused with D1002.
        Assert.Equal("D1002", await c.Refused(HttpMethod.Delete, $"/api/wh/real-time-location/delete?id={row.Id}"));
    }

    [Fact]
    public async Task Locations_and_stock_arrive_by_message_and_syncs_publish_their_results()
    {
        var c = factory.User();
        var publisher = factory.Services.GetRequiredService<ICapPublisher>();
        // Both messages are handled asynchronously, so the test polls until both names appear. The
        // Sync request names ResultEventId Cat2.Location:SyncResult, and that answer is counted in
        // cap.published at the end.
        await publisher.PublishAsync("RenneVik.Warehouse.Location:Set", new SetLocationRequest { Name = "cat2-Msg" });
        await publisher.PublishAsync("RenneVik.Warehouse.Location:Sync", new SyncRequest<SetLocationRequest>
        {
            Id = 1, TableName = "loc", ResultEventId = "Cat2.Location:SyncResult", Data = new SetLocationRequest { Name = "cat2-Synced" },
        });
        await HttpExtensions.Eventually(async () => (await Locations(c)).Count(l => l.Name is "cat2-Msg" or "cat2-Synced") == 2);
        var msg = (await Locations(c)).Single(l => l.Name == "cat2-Msg");
        await publisher.PublishAsync("RenneVik.Warehouse.Location:Delete", new KeyLocationRequest { Id = msg.Id });
        await HttpExtensions.Eventually(async () => (await Locations(c)).All(l => l.Id != msg.Id));

        // The Set creates the stock row. The Sync then addresses that row through BusinessId and
        // changes its Num from 4 to 9.
        await publisher.PublishAsync("RenneVik.Warehouse.RealTimeLocation:Set", new SetRealTimeLocationRequest { MaterialId = 920010, LocationId = 3, Num = 4 });
        await HttpExtensions.Eventually(async () => (await Stocks(c, 920010)).Count == 1);
        var row = Assert.Single(await Stocks(c, 920010));
        await publisher.PublishAsync("RenneVik.Warehouse.RealTimeLocation:Sync", new SyncRequest<SetRealTimeLocationRequest>
        {
            Id = 2, TableName = "stock", BusinessId = row.Id, ResultEventId = "Cat2.Stock:SyncResult",
            Data = new SetRealTimeLocationRequest { MaterialId = 920010, LocationId = 3, Num = 9 },
        });
        await HttpExtensions.Eventually(async () => (await Stocks(c, 920010)).Single().Num == 9);
        await publisher.PublishAsync("RenneVik.Warehouse.RealTimeLocation:Delete", new KeyRealTimeLocationRequest { Id = row.Id });
        await HttpExtensions.Eventually(async () => (await Stocks(c, 920010)).Count == 0);
        // CAP stores each message it publishes in cap.published. Two rows under these test-only
        // names show that both syncs published their result.
        await HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>(
            "SELECT COUNT(*) FROM cap.published WHERE \"Name\" IN ('Cat2.Location:SyncResult', 'Cat2.Stock:SyncResult')") == 2));
    }

    [Fact]
    public async Task Tags_are_set_paged_listed_read_renamed_and_deleted()
    {
        var c = factory.User();
        Assert.True(await c.Post<bool>("/api/tag/tag/set", new { name = "cat2-urgent" }));
        Assert.True(await c.Post<bool>("/api/tag/tag/set", new { name = "cat2-fragile" }));
        var page = await c.Post<Paged<Tag>>("/api/tag/tag/page", new { page = 1, size = 500 });
        var urgent = page.Items.Single(t => t.Name == "cat2-urgent");
        Assert.Contains((await c.Post<List<Tag>>("/api/tag/tag/list", new { detailed = true })), t => t.Name == "cat2-fragile");

        // A set that carries an id renames the existing tag instead of adding a new one.
        Assert.True(await c.Post<bool>("/api/tag/tag/set", new { id = urgent.Id, name = "cat2-very-urgent" }));
        Assert.Equal("cat2-very-urgent", (await c.GetFromJsonAsync<Tag>($"/api/tag/tag/get?id={urgent.Id}"))!.Name);
        Assert.True(await Delete(c, $"/api/tag/tag/delete?id={urgent.Id}"));
        Assert.DoesNotContain((await c.Post<List<Tag>>("/api/tag/tag/list", new { })), t => t.Id == urgent.Id);
    }

    [Fact]
    public async Task Tag_rules_keep_names_on_empty_updates_refuse_missing_deletes_and_read_the_cache_first()
    {
        var c = factory.User();
        Assert.True(await c.Post<bool>("/api/tag/tag/set", new { name = "cat2-keep" }));
        var tag = (await c.Post<List<Tag>>("/api/tag/tag/list", new { })).Single(t => t.Name == "cat2-keep");
        Assert.False(await c.Post<bool>("/api/tag/tag/set", new { id = tag.Id })); // a null name changes nothing
        Assert.Equal("cat2-keep", (await c.GetFromJsonAsync<Tag>($"/api/tag/tag/get?id={tag.Id}"))!.Name);
        // Getting an unknown id answers 204 No Content rather than an error status.
        Assert.Equal(HttpStatusCode.NoContent, (await c.GetAsync("/api/tag/tag/get?id=920999")).StatusCode);

        // Replacing the TagItemService instance on the registered factory makes get answer from
        // this dictionary instead of the stored name, which shows that the cache is read first.
        // The finally block resets the instance to null so that later reads go back to stored
        // data.
        var cache = factory.Services.GetRequiredService<TagItemService.Factory>();
        cache.Instance = new TagItemService(new Dictionary<long, TagInfo> { [tag.Id] = new() { Id = tag.Id, Name = "cached" } });
        try
        {
            Assert.Equal("cached", (await c.GetFromJsonAsync<Tag>($"/api/tag/tag/get?id={tag.Id}"))!.Name);
        }
        finally
        {
            cache.Instance = null;
        }

        Assert.True(await Delete(c, $"/api/tag/tag/delete?id={tag.Id}"));
        // Deleting an already deleted tag is refused with D0005.
        Assert.Equal("D0005", await c.Refused(HttpMethod.Delete, $"/api/tag/tag/delete?id={tag.Id}"));
    }

    [Fact]
    public async Task Favourites_are_added_paged_listed_and_deleted()
    {
        // The userId becomes each favourite's CreateBy, which is what the list filters and the
        // delete check key on.
        var c = factory.User(userId: 21);
        var first = await c.Post<long>("/api/wh/collection/addnew", new { materialId = 930001, type = 0 });
        var second = await c.Post<long>("/api/wh/collection/addnew", new { materialId = 930002, type = 1 });
        var page = await c.Post<Paged<Fav>>("/api/wh/collection/page", new { page = 1, size = 500 });
        Assert.Equal([first, second], page.Items.Where(f => f.MaterialId is 930001 or 930002).Select(f => f.Id)); // ascending ids
        var list = (await c.Post<List<Fav>>("/api/wh/collection/list", new { })).Where(f => f.CreateBy == 21).ToList();
        Assert.Equal([second, first], list.Select(f => f.Id)); // newest first
        Assert.Equal((930002L, 1), (list[0].MaterialId, list[0].Type));

        Assert.True(await Delete(c, $"/api/wh/collection/delete?id={first}"));
        Assert.True(await Delete(factory.User(userId: 24), $"/api/wh/collection/delete?id={second}")); // another user's favourite is left alone
        // Only first is gone; second survives as user 21's one remaining favourite.
        Assert.Equal(second, Assert.Single(await c.Post<List<Fav>>("/api/wh/collection/list", new { }), f => f.CreateBy == 21).Id);
    }

    [Fact]
    public async Task Favourites_are_one_per_user_type_and_material_and_need_a_material()
    {
        var c = factory.User(userId: 22);
        // Adding the same material and type again for the same user returns the existing id. A
        // different type, or a different user, creates a new row, which gives three rows for
        // 930003.
        var id = await c.Post<long>("/api/wh/collection/addnew", new { materialId = 930003, type = 0 });
        Assert.Equal(id, await c.Post<long>("/api/wh/collection/addnew", new { materialId = 930003, type = 0 }));
        Assert.NotEqual(id, await c.Post<long>("/api/wh/collection/addnew", new { materialId = 930003, type = 1 }));
        Assert.NotEqual(id, await factory.User(userId: 23).Post<long>("/api/wh/collection/addnew", new { materialId = 930003, type = 0 }));
        Assert.Equal(3, (await c.Post<List<Fav>>("/api/wh/collection/list", new { })).Count(f => f.MaterialId == 930003));

        // A material id of 0 is refused with D1000.
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, "/api/wh/collection/addnew", new { materialId = 0, type = 0 }));
        Assert.True(await Delete(c, "/api/wh/collection/delete?id=930999")); // deleting what is not there succeeds
    }
}
