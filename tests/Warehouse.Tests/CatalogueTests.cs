/*
 * Drives the warehouse catalogue through HTTP and the CAP bus against one shared factory, covering
 * material types, materials, the rebar, concrete and tool modules, and the catalogue's bus topics.
 * Each test creates its own rows through helpers that post a request and then read the new id back
 * from a list by its exact name or code. For that reason every name carries the "cat1-" prefix and
 * a per-test letter, which keeps it apart from rows other tests leave in the shared database.
 * Refusals are checked by the error code that Refused returns, or null where no code is expected.
 * Bus-driven steps are awaited by polling the HTTP lists or the cap.published and cap.received
 * tables through factory.Scalar.
 */
using System.Net.Http.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Request;
using RenneVik.Service;
using RenneVik.Warehouse.Request;

namespace Warehouse.Tests;

/// <summary>Material types, the material catalogue, the rebar/concrete modules and tools (names start with "cat1-").</summary>
[Collection(nameof(WarehouseCollection))]
public class CatalogueTests(WarehouseFactory factory)
{
    /// <summary>
    /// Prefix for all warehouse routes; every helper and raw call prepends it to a relative path.
    /// </summary>
    private const string Wh = "/api/wh/";
    /// <summary>
    /// Shape read from material-type/materialtypeitems. The flag fields are ints, so the assertions
    /// compare against 1 and 0 rather than booleans, and Level, LabourState, ToolState and
    /// TakeCycle may be null.
    /// </summary>
    private record TypeItem(long Id, string Name, int? Level, long ParentId, int State, int IsLabour, int? LabourState, int IsTool, int? ToolState, int? TakeCycle);
    /// <summary>
    /// Both Children and Child are declared because material-type/tree fills Children while
    /// rebars/rabartypetree fills Child. A node with nothing listed reads as null, which the
    /// tree/true check relies on.
    /// </summary>
    private record Node(long Id, string Name, int State, List<Node>? Children, List<Node>? Child);
    /// <summary>
    /// One record serves several answers that place the material id differently: materialitems,
    /// getsimples and findbycode carry it in Id, materialpage and alllist in MaterialId, and
    /// materiallocationpage in MaterialNameListId.
    /// </summary>
    private record Material(long Id, long MaterialId, string Code, string? PhotoUrl, decimal? WarningNumYellow, decimal StockNum, int MaterialBigType, string? Label, long MaterialNameListId);
    /// <summary>
    /// Row shape shared by the material, rebar, concrete and tool lists. Each endpoint fills only
    /// the fields it has, and System.Text.Json leaves the rest null or default.
    /// </summary>
    private record Row(long Id, long MaterialId, string? Code, string? UnitName, string? PhotoUrl, int State, bool IsEnable, string? Specifications, string? Label, int TakeCycle, decimal SingleLength);

    /// <summary>
    /// GETs a JSON array. The null-forgiving operator means a null body fails later in the caller,
    /// not here.
    /// </summary>
    private static async Task<List<T>> Get<T>(HttpClient c, string url) => (await c.GetFromJsonAsync<List<T>>(Wh + url))!;
    /// <summary>
    /// Posts a paging request and keeps only Items, dropping whatever paging totals the
    /// Paged&lt;T&gt; answer holds.
    /// </summary>
    private static async Task<List<T>> Page<T>(HttpClient c, string url, object body) => (await c.Post<Paged<T>>(Wh + url, body)).Items;
    /// <summary>
    /// Posts an empty object, so no filter fields are sent; callers pick their rows by id or code
    /// from the answer.
    /// </summary>
    private static Task<List<Row>> Rows(HttpClient c, string url) => c.Post<List<Row>>(Wh + url, new { });

    /// <summary>
    /// Creates a type under parentId (0 for a top type), with the name doubling as its code, then
    /// finds the id by exact name. Single throws if the name already exists, so names must be
    /// unique across the shared database.
    /// </summary>
    private static async Task<long> AddType(HttpClient c, string name, long parentId = 0)
    {
        Assert.True(await c.Post<bool>(Wh + "material-type/add", new { name, code = name, parentId }));
        return (await Get<TypeItem>(c, "material-type/materialtypeitems")).Single(t => t.Name == name).Id;
    }

    /// <summary>
    /// Creates a material named after its code plus " name", with unit "t". The update check in the
    /// rules test relies on that stored unit surviving a request that omits it. The id is then
    /// found by exact code through Single.
    /// </summary>
    private static async Task<long> AddMaterial(HttpClient c, string code, long typeId)
    {
        Assert.True(await c.Post<bool>(Wh + "material-name-list/set", new { code, name = code + " name", unitName = "t", materialTypeId = typeId }));
        return (await Rows(c, "material-name-list/list")).Single(m => m.Code == code).Id;
    }

    /// <summary>
    /// Polls until exactly one cap.published row matches both the topic and the content fragment. A
    /// second matching publish makes the count 2, which does not satisfy the wait, so each fragment
    /// must be unique.
    /// </summary>
    private Task Published(string topic, string like) => HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>(
        $"SELECT COUNT(*) FROM cap.published WHERE \"Name\" = '{topic}' AND \"Content\" LIKE '%{like}%'") == 1));

    [Fact]
    public async Task Material_types_form_a_tree_that_is_switched_flagged_and_walked()
    {
        var c = factory.User();
        var root = await AddType(c, "cat1-a-steel");
        var child = await AddType(c, "cat1-a-rebar", root);
        var grand = await AddType(c, "cat1-a-hrb", child);
        var items = await Get<TypeItem>(c, "material-type/materialtypeitems");
        // The root sits at level 1, so the grandchild two steps down must read level 3, with the
        // rebar type as its parent.
        Assert.Equal((3, child), items.Where(t => t.Id == grand).Select(t => (t.Level!.Value, t.ParentId)).Single());
        // parent1_id is expected to hold the top ancestor for both deeper types, so the two values
        // join as "root root".
        Assert.Equal($"{root} {root}", factory.Scalar<string>($"SELECT string_agg(parent1_id::text, ' ') FROM wh_material_type WHERE id IN ({child}, {grand})")); // the top type
        // Disabling the grandchild leaves it in the plain tree but removes it from the tree/true
        // answer checked below.
        Assert.True(await c.Post<bool>(Wh + "material-type/changestatus", new { id = grand, isEnable = false }));
        var tree = (await Get<Node>(c, "material-type/tree")).Single(n => n.Id == root);
        Assert.Equal(grand, tree.Children!.Single().Children!.Single().Id);
        Assert.Null((await Get<Node>(c, "material-type/tree/true")).Single(n => n.Id == root).Children!.Single().Children);
        // alllevelchildrens returns the start id followed by its descendants. The /1 variant is
        // expected to leave the grandchild out.
        Assert.Equal(new[] { root, child, grand }, await c.Post<List<long>>(Wh + "material-type/alllevelchildrens", new[] { root }));
        Assert.Equal(new[] { root, child }, await c.Post<List<long>>(Wh + "material-type/alllevelchildrens/1", new[] { root }));
        // The request repeats grand. parents[grand] is expected to list the chain from the top
        // type down to grand itself.
        var parents = await c.Post<Dictionary<long, List<Node>>>(Wh + "material-type/parents", new[] { grand, child, grand });
        Assert.Equal(new[] { "cat1-a-steel", "cat1-a-rebar", "cat1-a-hrb" }, parents[grand].Select(p => p.Name));
        // Marks the rebar type as labour with a take cycle of 3. The later tool switch passes
        // takeCycle 6, yet the read-back still expects 3.
        Assert.True(await c.Post<bool>(Wh + "material-type/setmaterialtype", new { materialTypId = child, isLabour = true, takeBackOld = 1, takeCycle = 3, takeCycleType = 2 }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setlabourstate", new { key = child, value = false }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setmaterialtype", new { materialTypId = child, isLabour = false, takeCycle = 6 }));
        Assert.True(await c.Post<bool>(Wh + "material-type/settoolstate", new { key = child, value = false }));
        var flagged = (await Get<TypeItem>(c, "material-type/materialtypeitems")).Single(t => t.Id == child);
        // Expected after both switches: IsLabour 1 and LabourState 0 (from setlabourstate false),
        // IsTool 1 and ToolState 0 (from settoolstate false), and TakeCycle 3 from the labour
        // call. So the tool call's 6 is not stored, and the tool switch does not clear the labour
        // flag.
        Assert.Equal((1, 0, 1, 0, 3), (flagged.IsLabour, flagged.LabourState, flagged.IsTool, flagged.ToolState, flagged.TakeCycle));
        // cancel with value true clears the labour flag and its take cycle. The rules test uses
        // value false to clear the tool side instead.
        Assert.True(await c.Post<bool>(Wh + "material-type/cancel", new { key = child, value = true }));
        flagged = (await Get<TypeItem>(c, "material-type/materialtypeitems")).Single(t => t.Id == child);
        Assert.Equal((0, 0, 1, 0), (flagged.IsLabour, flagged.TakeCycle, flagged.IsTool, flagged.ToolState)); // the tool flag stays
    }

    [Fact]
    public async Task Material_type_rules_keep_labour_and_tool_apart_and_refuse_bad_keys()
    {
        var c = factory.User();
        var type = await AddType(c, "cat1-b-gloves", parentId: 987654); // a missing parent still gives level 1
        Assert.Equal(1, (await Get<TypeItem>(c, "material-type/materialtypeitems")).Single(t => t.Id == type).Level);
        // Enabling the labour or tool state of a type that has neither flag is refused with no
        // error code.
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-type/setlabourstate", new { key = type, value = true })); // not labour yet
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-type/settoolstate", new { key = type, value = true }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setmaterialtype", new { materialTypId = type, isLabour = true }));
        // While labour is enabled, switching the type to tool is refused. Disabling the labour
        // state first lets the same switch through.
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-type/setmaterialtype", new { materialTypId = type, isLabour = false }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setlabourstate", new { key = type, value = false }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setmaterialtype", new { materialTypId = type, isLabour = false }));
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-type/setlabourstate", new { key = type, value = true })); // tool enabled
        // Cancelling the tool side with value false lifts the block, so the labour state can then
        // be enabled.
        Assert.True(await c.Post<bool>(Wh + "material-type/cancel", new { key = type, value = false }));
        Assert.True(await c.Post<bool>(Wh + "material-type/setlabourstate", new { key = type, value = true }));
        // Each keyed switch answers key 0 with the code Default and an id that has no type with
        // D4002.
        foreach (var url in new[] { "setlabourstate", "settoolstate", "cancel" })
        {
            Assert.Equal("Default", await c.Refused(HttpMethod.Post, Wh + "material-type/" + url, new { key = 0, value = true }));
            Assert.Equal("D4002", await c.Refused(HttpMethod.Post, Wh + "material-type/" + url, new { key = 987654, value = true }));
        }
        Assert.Equal("D4002", await c.Refused(HttpMethod.Post, Wh + "material-type/setmaterialtype", new { materialTypId = 987654, isLabour = true }));
        Assert.True(await c.Post<bool>(Wh + "material-type/changestatus", new { id = 987654, isEnable = false })); // nothing to change
    }

    [Fact]
    public async Task Materials_are_listed_priced_stocked_and_found_by_code()
    {
        var c = factory.User();
        var type = await AddType(c, "cat1-d-type");
        var sub = await AddType(c, "cat1-d-sub", type);
        var m1 = await AddMaterial(c, "cat1-d-1", type);
        var m2 = await AddMaterial(c, "cat1-d-2", sub);
        // materialitems/{type} lists only materials of that exact type, so m2 on the subtype is
        // absent. getsimples below also includes materials of subtypes.
        Assert.Equal(m1, Assert.Single(await Get<Material>(c, $"material-name-list/materialitems/{type}")).Id);
        Assert.Equal([m1, m2], (await Page<Material>(c, "material-name-list/getsimples", new { page = 1, size = 50, materialTypeId = type, status = 2 })).Select(m => m.Id).Order());
        Assert.True(await c.Post<bool>(Wh + "material-name-list/photourl", new { id = m1, photoUrl = "m1.png" }));
        // Both warning thresholds are set in one batch; only the yellow values are read back in
        // the page below.
        Assert.True(await c.Post<bool>(Wh + "material-name-list/setwarningnum", new[] { new { materialNameListId = m1, warningNumYellow = 10, warningNumRed = 5 }, new { materialNameListId = m2, warningNumYellow = 20, warningNumRed = 8 } }));
        // Stock comes from real-time summaries (in the caller's project) and locations.
        Assert.True(await c.Post<bool>(Wh + "real-time-summary/set", new { materialNameListId = m1, num = 12.5 }));
        Assert.True(await c.Post<bool>(Wh + "real-time-summary/set", new { materialNameListId = m2, num = 3 }));
        // Location quantities (4 and 1) are kept apart from summary stock (12.5 and 3). The
        // material page reports the summary figure, and the location page reports the location
        // figure.
        Assert.True(await c.Post<bool>(Wh + "real-time-location/set", new { materialId = m1, locationId = 51011, num = 4 }));
        Assert.True(await c.Post<bool>(Wh + "real-time-location/set", new { materialId = m2, locationId = 51011, num = 1 }));
        var page = await Page<Material>(c, "material-name-list/materialpage", new { page = 1, size = 50, projectId = 1, materialTypeId = type });
        // Expected pairs are the summary stock and yellow warning set above, for example m1 gives
        // (12.5, 10), ordered by material id.
        Assert.Equal(new[] { (m1, 12.5m, 10m), (m2, 3m, 20m) }, page.OrderBy(m => m.MaterialId).Select(m => (m.MaterialId, m.StockNum, m.WarningNumYellow!.Value)));
        // After m2 is disabled, both the material page and the location page are expected to
        // return m1 alone.
        Assert.True(await c.Post<bool>(Wh + "material-name-list/state", new { key = m2, value = false }));
        Assert.Equal(m1, Assert.Single(await Page<Material>(c, "material-name-list/materialpage", new { page = 1, size = 50, projectId = 1, materialTypeId = type })).MaterialId);
        Assert.Equal((m1, 4m), (await Page<Material>(c, "material-name-list/materiallocationpage", new { page = 1, size = 10, locationId = 51011 })).Select(m => (m.MaterialNameListId, m.StockNum)).Single());
        // findbycode and code both resolve the material by its code and carry the summary stock of
        // 12.5. findbycode also returns the photo set earlier.
        var found = await c.GetFromJsonAsync<Material>(Wh + "material-name-list/findbycode/cat1-d-1");
        Assert.Equal((m1, 12.5m, "m1.png"), (found!.Id, found.StockNum, found.PhotoUrl));
        Assert.Equal(12.5m, (await c.GetFromJsonAsync<Material>(Wh + "material-name-list/code/cat1-d-1"))!.StockNum);
        var detail = await c.GetFromJsonAsync<Row>(Wh + $"material-name-list/materialdetail/{m1}/1");
        Assert.Equal(("cat1-d-1", "m1.png", 1), (detail!.Code, detail.PhotoUrl, detail.State));
    }

    [Fact]
    public async Task Material_rules_refuse_duplicates_and_bad_keys_and_follow_type_flags()
    {
        var c = factory.User();
        var tool = await AddType(c, "cat1-e-tool");
        var sub = await AddType(c, "cat1-e-sub", tool);
        var m = await AddMaterial(c, "cat1-e-1", tool);
        var onSub = await AddMaterial(c, "cat1-e-2", sub);
        // A new material that reuses an existing code, or an existing name under a new code, is
        // refused with no error code.
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-name-list/set", new { code = "cat1-e-1", name = "other" }));
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "material-name-list/set", new { code = "cat1-e-x", name = "cat1-e-1 name" }));
        // Passing id makes this an update of m rather than a new row, and state 0 disables it.
        Assert.True(await c.Post<bool>(Wh + "material-name-list/set", new { id = m, code = "cat1-e-1", name = "cat1-e-1 name", materialTypeId = tool, state = 0 }));
        // An update writes State but keeps the stored UnitName that the request left null.
        Assert.Equal(("t", 0), (await Rows(c, "material-name-list/list")).Where(x => x.Id == m).Select(x => (x.UnitName, x.State)).Single());
        Assert.Empty(await Get<Material>(c, $"material-name-list/materialitems/{tool}")); // disabled material
        Assert.True(await c.Post<bool>(Wh + "material-name-list/state", new { key = m, value = true }));
        // Switching the type to tool sets MaterialBigType 4 only on materials of that exact type.
        // The material on the subtype stays at 1.
        Assert.True(await c.Post<bool>(Wh + "material-type/setmaterialtype", new { materialTypId = tool, isLabour = false }));
        Assert.Equal(4, Assert.Single(await Get<Material>(c, $"material-name-list/materialitems/{tool}")).MaterialBigType); // Tool
        Assert.Equal(1, Assert.Single(await Get<Material>(c, $"material-name-list/materialitems/{sub}")).MaterialBigType); // Common
        // Once onSub has summary stock, it appears in its parent type's material page, until the
        // subtype itself is disabled.
        Assert.True(await c.Post<bool>(Wh + "real-time-summary/set", new { materialNameListId = onSub, num = 1 }));
        Assert.Contains(await Page<Material>(c, "material-name-list/materialpage", new { page = 1, size = 50, projectId = 1, materialTypeId = tool }), x => x.MaterialId == onSub);
        Assert.True(await c.Post<bool>(Wh + "material-type/changestatus", new { id = sub, isEnable = false }));
        Assert.DoesNotContain(await Page<Material>(c, "material-name-list/materialpage", new { page = 1, size = 50, projectId = 1, materialTypeId = tool }), x => x.MaterialId == onSub);
        // photourl refuses an empty url with D1000 and an unknown id with D2001. state refuses key
        // 0 with D1000 and an unknown key with D2001.
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, Wh + "material-name-list/photourl", new { id = m, photoUrl = "" }));
        Assert.Equal("D2001", await c.Refused(HttpMethod.Post, Wh + "material-name-list/photourl", new { id = 987654, photoUrl = "x" }));
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, Wh + "material-name-list/state", new { key = 0, value = true }));
        Assert.Equal("D2001", await c.Refused(HttpMethod.Post, Wh + "material-name-list/state", new { key = 987654, value = true }));
        Assert.True(await c.Post<bool>(Wh + "material-name-list/setwarningnum", new[] { new { materialNameListId = 0 } })); // nothing to do
        // An unknown material id makes the batch return false rather than a refusal.
        Assert.False(await c.Post<bool>(Wh + "material-name-list/setwarningnum", new[] { new { materialNameListId = 987654 } }));
    }

    [Fact]
    public async Task Rebar_and_concrete_modules_create_enable_and_answer_lists()
    {
        var c = factory.User();
        var root = await AddType(c, "cat1-g-steel");
        var type = await AddType(c, "cat1-g-rebar", root);
        long r1 = await AddMaterial(c, "cat1-g-r1", type), r2 = await AddMaterial(c, "cat1-g-r2", type);
        long c1 = await AddMaterial(c, "cat1-g-c1", root), c2 = await AddMaterial(c, "cat1-g-c2", root);
        // New rebar rows start disabled, which the !IsEnable filter below relies on. materialName
        // matches a fragment shared by both materials.
        Assert.True(await c.Post<bool>(Wh + "rebars/batchcreate", new[] { new { materialId = r1, specifications = "cat1-g-12", singleLength = 9 }, new { materialId = r2, specifications = "cat1-g-16", singleLength = 12 } }));
        var rebars = await Page<Row>(c, "rebars/getpagelist", new { page = 1, size = 10, materialName = "cat1-g-r" });
        Assert.Equal(new[] { "cat1-g-12", "cat1-g-16" }, rebars.Where(r => !r.IsEnable).Select(r => r.Specifications).Order());
        // Only enabled rebars feed the specifications list. After r1 is enabled, "cat1-g-12"
        // appears and r2's "cat1-g-16" does not.
        Assert.True(await c.Post<bool>(Wh + "rebars/setenable", new { key = rebars.Single(r => r.Code == "cat1-g-r1").Id, value = true }));
        var specifications = await Get<string>(c, "rebars/specifications");
        Assert.Contains("cat1-g-12", specifications);
        Assert.DoesNotContain("cat1-g-16", specifications);
        // The rebar type tree nests through Child and is expected to show the rebar type under the
        // root.
        Assert.Equal(type, (await Get<Node>(c, "rebars/rabartypetree")).Single(n => n.Id == root).Child!.Single().Id);
        // The third item, with an empty label, is expected to be dropped, which leaves two
        // concrete rows.
        Assert.True(await c.Post<bool>(Wh + "concretes/batchcreate", new[] { new { materialId = c1, label = "cat1-C30" }, new { materialId = c2, label = "cat1-C35" }, new { materialId = c2, label = "" } }));
        var concretes = await Page<Row>(c, "concretes/getpagelist", new { page = 1, size = 10, materialName = "cat1-g-c" });
        Assert.Equal(new[] { "cat1-C30", "cat1-C35" }, concretes.Select(x => x.Label).Order());
        var concrete = concretes.Single(x => x.Label == "cat1-C30").Id;
        Assert.True(await c.Post<bool>(Wh + "concretes/setenable", new { key = concrete, value = true }));
        // Once enabled, the C30 row appears in alllist under c1, and its label appears in the
        // label list.
        Assert.Equal(c1, (await Get<Material>(c, "concretes/alllist")).Single(x => x.Label == "cat1-C30").MaterialId);
        Assert.Contains("cat1-C30", await Get<string>(c, "concretes/label"));
        // A ratio for 12 units of concrete: r1 at 0.35 per unit, plus an item with material id 0.
        var ratio = new { id = 11, concreteLabelId = concrete, convertedQuantity = 12, materialRatioDetails = new[] { new { materialId = r1, number = 0.35 }, new { materialId = 0L, number = 3.0 } } };
        var items = await c.Post<List<System.Text.Json.JsonElement>>(Wh + "concretes/getconcreteitems", new { label = "cat1-C30", materialRatioItems = new[] { ratio } });
        var detail = Assert.Single(Assert.Single(items).GetProperty("details").EnumerateArray());
        // The only detail is r1, with quantity 0.35 × 12 = 4.2; the id-0 item yields no detail.
        Assert.Equal((r1, 4.2m), (detail.GetProperty("id").GetInt64(), detail.GetProperty("quantity").GetDecimal()));
        // Records 7.5 under key 5101 directly in the service, bypassing HTTP. The shop-floor
        // volume list is then expected to report value 5101 with text 7.5.
        factory.Services.GetRequiredService<WarehousingsService>().Record(5101, 7.5m);
        var volumes = await c.Post<List<System.Text.Json.JsonElement>>(Wh + "concretes/getshopfloorapplyvolume", new { });
        Assert.Contains(volumes, v => v.GetProperty("value").GetInt32() == 5101 && v.GetProperty("text").GetDecimal() == 7.5m);
        // Matched by the settings: rebar diameters 6 to 50, concrete names holding 混凝土.
        factory.Scalar<object>($"UPDATE wh_material_name_list SET parameter_rebar = CASE id WHEN {r1} THEN 12 ELSE 60 END, name = CASE id WHEN {c1} THEN 'cat1-g C30 混凝土' ELSE name END WHERE id IN ({r1}, {r2}, {c1})");
        // The update above gives r1 a diameter of 12, inside the 6 to 50 range, and r2 a diameter
        // of 60, outside it, so only r1 matches.
        Assert.Equal([r1], (await Get<Material>(c, "material-name-list/matchrebar")).Select(m => m.Id).Where(id => id == r1 || id == r2));
        // Only c1's name was changed to hold the concrete word, so c2 does not match.
        Assert.Equal([c1], (await Get<Material>(c, "material-name-list/matchconcrete")).Select(m => m.Id).Where(id => id == c1 || id == c2));
    }

    [Fact]
    public async Task A_material_is_enabled_in_one_module_only_and_bad_items_are_refused()
    {
        var c = factory.User();
        var type = await AddType(c, "cat1-h-type");
        long both = await AddMaterial(c, "cat1-h-1", type), concreteOnly = await AddMaterial(c, "cat1-h-2", type);
        // Two rebar items for the same material in one batch, the second with empty
        // specifications, are refused with D1002.
        Assert.Equal("D1002", await c.Refused(HttpMethod.Post, Wh + "rebars/batchcreate", new[] { new { materialId = both, specifications = "cat1-h-a" }, new { materialId = both, specifications = "" } }));
        // Concrete rows may share a label across materials, and both start disabled.
        Assert.True(await c.Post<bool>(Wh + "concretes/batchcreate", new[] { new { materialId = both, label = "cat1-h-C" }, new { materialId = concreteOnly, label = "cat1-h-C" } }));
        var concretes = await Page<Row>(c, "concretes/getpagelist", new { page = 1, size = 10, materialName = "cat1-h-" });
        Assert.True(await c.Post<bool>(Wh + "concretes/setenable", new { key = concretes.Single(x => x.Code == "cat1-h-2").Id, value = true }));
        // A material whose concrete row is enabled gets no rebar row; the batch returns false
        // instead of being refused.
        Assert.False(await c.Post<bool>(Wh + "rebars/batchcreate", new[] { new { materialId = concreteOnly, specifications = "cat1-h-b" } })); // dropped
        // The same batch for "both" succeeds because its concrete row is still disabled.
        Assert.True(await c.Post<bool>(Wh + "rebars/batchcreate", new[] { new { materialId = both, specifications = "cat1-h-a" } }));
        var rebar = Assert.Single(await Page<Row>(c, "rebars/getpagelist", new { page = 1, size = 10, materialName = "cat1-h-" }));
        Assert.True(await c.Post<bool>(Wh + "rebars/setenable", new { key = rebar.Id, value = true }));
        // While the rebar row is enabled, enabling the concrete row of the same material is
        // refused. Once the rebar row is disabled, that step goes through, and enabling the rebar
        // is then refused in turn.
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "concretes/setenable", new { key = concretes.Single(x => x.Code == "cat1-h-1").Id, value = true }));
        Assert.True(await c.Post<bool>(Wh + "rebars/setenable", new { key = rebar.Id, value = false }));
        Assert.True(await c.Post<bool>(Wh + "concretes/setenable", new { key = concretes.Single(x => x.Code == "cat1-h-1").Id, value = true }));
        Assert.Null(await c.Refused(HttpMethod.Post, Wh + "rebars/setenable", new { key = rebar.Id, value = true }));
        // Key 0 and an unknown key give D1002 for rebars, while concretes answer an unknown key
        // with D1000.
        Assert.Equal("D1002", await c.Refused(HttpMethod.Post, Wh + "rebars/setenable", new { key = 0, value = true }));
        Assert.Equal("D1002", await c.Refused(HttpMethod.Post, Wh + "rebars/setenable", new { key = 987654, value = true }));
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, Wh + "concretes/setenable", new { key = 987654, value = true }));
    }

    [Fact]
    public async Task Tools_are_set_once_per_material_enabled_and_paged()
    {
        var c = factory.User();
        var type = await AddType(c, "cat1-j-type");
        long m1 = await AddMaterial(c, "cat1-j-1", type), m2 = await AddMaterial(c, "cat1-j-2", type);
        // New tool rows start disabled, as the page check below expects IsEnable false for both.
        Assert.True(await c.Post<bool>(Wh + "instrument/set", new { materialId = m1, isTakeBackOld = true, takeCycle = 3 }));
        Assert.True(await c.Post<bool>(Wh + "instrument/set", new { materialId = m2, takeCycle = 6 }));
        var tools = await Page<Row>(c, "instrument/getpagelist", new { page = 1, size = 10, materialName = "cat1-j-" });
        Assert.Equal(new[] { ("cat1-j-1", 3, false), ("cat1-j-2", 6, false) }, tools.OrderBy(t => t.Code).Select(t => (t.Code, t.TakeCycle, t.IsEnable)));
        var first = tools.Single(t => t.Code == "cat1-j-1").Id;
        Assert.True(await c.Post<bool>(Wh + "instrument/setenable", new { key = first, value = true }));
        // The update by id changes the take cycle and the enabled state. The row still matches the
        // cat1-j-1 search despite the materialId of m2.
        Assert.True(await c.Post<bool>(Wh + "instrument/set", new { id = first, materialId = m2, takeCycle = 4, isEnable = true })); // keeps its material
        var read = (await Page<Row>(c, "instrument/getpagelist", new { page = 1, size = 10, materialName = "cat1-j-1" })).Single();
        Assert.Equal((true, 4), (read.IsEnable, read.TakeCycle));
        // A second tool for m2, which already has one, is refused with D1021.
        Assert.Equal("D1021", await c.Refused(HttpMethod.Post, Wh + "instrument/set", new { materialId = m2 }));
        // setenable answers both key 0 and an unknown key with D1000.
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, Wh + "instrument/setenable", new { key = 0, value = true }));
        Assert.Equal("D1000", await c.Refused(HttpMethod.Post, Wh + "instrument/setenable", new { key = 987654, value = true }));
    }

    [Fact]
    public async Task Catalogue_topics_set_sync_and_delete_and_forward_material_stats()
    {
        var c = factory.User();
        // Publishes straight onto the CAP bus, so each step must poll before reading its result
        // back.
        var bus = factory.Services.GetRequiredService<ICapPublisher>();
        // Result topic for sync requests. Published matches it together with each request's unique
        // TableName.
        const string result = "Cat1.Test:SyncResult";
        // Re-read helpers; each call issues a fresh request, so polls see the newest state.
        Task<List<TypeItem>> types() => Get<TypeItem>(c, "material-type/materialtypeitems");
        Task<List<Row>> materials() => Rows(c, "material-name-list/list");
        Task<List<Row>> rebars() => Rows(c, "rebars/list");
        Task<List<Row>> tools() => Rows(c, "instrument/list");

        await bus.PublishAsync("RenneVik.Warehouse.MaterialType:Set", new SetMaterialTypeRequest { Name = "cat1-k-type", State = 1 });
        await HttpExtensions.Eventually(async () => (await types()).Any(t => t.Name == "cat1-k-type"));
        var type = (await types()).Single(t => t.Name == "cat1-k-type").Id;
        // A Sync carrying BusinessId renames that existing type, then publishes a result whose
        // content holds the table name.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialType:Sync", new SyncRequest<SetMaterialTypeRequest> { Id = 1, TableName = "cat1_type", BusinessId = type, ResultEventId = result, Data = new() { Name = "cat1-k-type2" } });
        await Published(result, "cat1_type");
        Assert.Contains(await types(), t => t.Id == type && t.Name == "cat1-k-type2");

        await bus.PublishAsync("RenneVik.Warehouse.MaterialNameList:Set", new SetMaterialNameListRequest { Code = "cat1-k-1", Name = "cat1-k-1 name", MaterialTypeId = type });
        await HttpExtensions.Eventually(async () => (await materials()).Any(m => m.Code == "cat1-k-1"));
        var material = (await materials()).Single(m => m.Code == "cat1-k-1").Id;
        // Without BusinessId, this sync creates a new material, which the delete check below
        // expects to find as cat1-k-2.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialNameList:Sync", new SyncRequest<SetMaterialNameListRequest> { Id = 2, TableName = "cat1_material", ResultEventId = result, Data = new() { Code = "cat1-k-2", Name = "cat1-k-2 name" } });
        await Published(result, "cat1_material");
        // A material sync with BMMId 0 is expected to be dropped, while one with a BMM id is
        // forwarded to the month-stat topic. The distinct Quantity of 51013 marks the dropped one
        // in the count below.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialNameList:SysncMaterial", new BaseSyncMaterialRequest { MaterialId = material, ProjectId = 1, BMMId = 0, Quantity = 51013 });
        await bus.PublishAsync("RenneVik.Warehouse.MaterialNameList:SysncMaterial", new BaseSyncMaterialRequest { MaterialId = material, ProjectId = 1, BMMId = 51012, Quantity = 7 });
        await Published("RenneVik.HardCost.MonthStatOfMaterials:WriteMaterialStat", "\"BMMId\":51012");
        Assert.Equal(0, factory.Scalar<long>("SELECT COUNT(*) FROM cap.published WHERE \"Name\" LIKE '%WriteMaterialStat' AND \"Content\" LIKE '%51013%'")); // no BMM id: dropped
        // Delete removes cat1-k-1 but leaves the synced cat1-k-2 in place.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialNameList:Delete", new KeyMaterialNameListRequest { Id = material });
        await HttpExtensions.Eventually(async () => !(await materials()).Any(m => m.Code == "cat1-k-1") && (await materials()).Any(m => m.Code == "cat1-k-2"));

        // The just-deleted material still serves as the rebar's MaterialId. The later Sync sets
        // SingleLength to 9 and keeps MaterialId.
        await bus.PublishAsync("RenneVik.Warehouse.Rebars:Set", new SetRebarsRequest { MaterialId = material, Specifications = "cat1-k-spec" });
        await HttpExtensions.Eventually(async () => (await rebars()).Any(r => r.Specifications == "cat1-k-spec"));
        var rebar = (await rebars()).Single(r => r.Specifications == "cat1-k-spec").Id;
        await bus.PublishAsync("RenneVik.Warehouse.Rebars:Sync", new SyncRequest<SetRebarsRequest> { Id = 3, TableName = "cat1_rebar", BusinessId = rebar, ResultEventId = result, Data = new() { MaterialId = material, Specifications = "cat1-k-spec", SingleLength = 9 } });
        await Published(result, "cat1_rebar");
        Assert.Equal((material, 9m), (await rebars()).Where(r => r.Id == rebar).Select(r => (r.MaterialId, r.SingleLength)).Single());
        await bus.PublishAsync("RenneVik.Warehouse.Rebars:Delete", new KeyRebarsRequest { Id = rebar });
        await HttpExtensions.Eventually(async () => !(await rebars()).Any(r => r.Id == rebar));

        // Tool Set and then Sync with BusinessId change TakeCycle from 2 to 5.
        await bus.PublishAsync("RenneVik.Warehouse.Instrument:Set", new SetInstrumentRequest { MaterialId = material, TakeCycle = 2 });
        await HttpExtensions.Eventually(async () => (await tools()).Any(t => t.MaterialId == material));
        var tool = (await tools()).Single(t => t.MaterialId == material).Id;
        await bus.PublishAsync("RenneVik.Warehouse.Instrument:Sync", new SyncRequest<SetInstrumentRequest> { Id = 4, TableName = "cat1_tool", BusinessId = tool, ResultEventId = result, Data = new() { MaterialId = material, TakeCycle = 5 } });
        await Published(result, "cat1_tool");
        Assert.Equal(5, (await tools()).Single(t => t.Id == tool).TakeCycle);
        await bus.PublishAsync("RenneVik.Warehouse.Instrument:Delete", new KeyInstrumentRequest { Id = tool });
        // Both deletes are awaited together in one poll.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialType:Delete", new KeyMaterialTypeRequest { Id = type });
        await HttpExtensions.Eventually(async () => !(await tools()).Any(t => t.Id == tool) && !(await types()).Any(t => t.Id == type));
        // A redelivered delete of a row already gone succeeds; a delete without the local key writes none of its data.
        await bus.PublishAsync("RenneVik.Warehouse.Instrument:Sync", new SyncRequest<SetInstrumentRequest> { Id = 5, TableName = "cat1_gone", BusinessId = tool, IsDeleted = true, ResultEventId = result });
        // The result still reaches cap.published, so the repeated delete is treated as complete.
        await Published(result, "cat1_gone");
        // With no BusinessId, this delete sync is only expected to finish as Succeeded in
        // cap.received. The Name in its data must not create a type.
        await bus.PublishAsync("RenneVik.Warehouse.MaterialType:Sync", new SyncRequest<SetMaterialTypeRequest> { Id = 6, TableName = "cat1_nokey", IsDeleted = true, ResultEventId = result, Data = new() { Name = "cat1-k-type3" } });
        await HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>("SELECT COUNT(*) FROM cap.received WHERE \"Content\" LIKE '%cat1_nokey%' AND \"StatusName\" = 'Succeeded'") == 1));
        Assert.DoesNotContain(await types(), t => t.Name == "cat1-k-type3");
    }
}
