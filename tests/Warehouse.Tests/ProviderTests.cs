/*
 * Runs the provider and provider-material routes end to end over HTTP against the shared warehouse
 * fixture. Each client from factory.User acts as a given user, and that user's name or id comes
 * back on the rows it creates. The Post and Refused helpers return either the typed response or
 * the refused call's error code. Each test creates rows under names or ids of its own, so it can
 * pick them out of tables that other tests also fill.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace Warehouse.Tests;

/// <summary>
/// Every class in this xUnit collection shares the WarehouseCollection fixture, so they all see one
/// database and do not run in parallel with each other.
/// </summary>
[Collection(nameof(WarehouseCollection))]
public class ProviderTests(WarehouseFactory factory)
{
    /// <summary>
    /// Mirrors the JSON of the page and get routes. State and IsDelete come back as 0/1 numbers,
    /// not booleans.
    /// </summary>
    private record Provider(long Id, string Name, int State, string? Remark, int IsDelete, string CreateUserName);
    /// <summary>
    /// Row linking a provider to a material. The set route merges on the ProviderId and MaterialId
    /// pair.
    /// </summary>
    private record ProviderMaterial(long Id, long ProviderId, long MaterialId, string? SampleImage, long CreateBy);

    [Fact]
    public async Task Providers_are_added_filtered_switched_and_removed()
    {
        // The user name set here is what the page route later reports as CreateUserName.
        var client = factory.User(name: "张三");
        // The request asks for state 0, but the page read below shows the stored state is 1.
        Assert.True(await client.Post<bool>("/api/wh/provider/set", new { name = "Alpha Steel", phone = "1", state = 0 }));
        Assert.True(await client.Post<bool>("/api/wh/provider/set", new { name = "Beta Cement", remark = "slow" }));

        // Both the name filter and the later state filter are expected to return exactly one row,
        // so no other provider in the shared table may match them.
        var page = await client.Post<Paged<Provider>>("/api/wh/provider/page", new { page = 1, size = 10, name = "Steel" });
        var alpha = Assert.Single(page.Items);
        Assert.Equal(1, alpha.State); // new providers start enabled whatever the request says
        Assert.Equal("张三", alpha.CreateUserName);

        // The state, remark and deletebyid routes all take a key/value body keyed by provider id.
        Assert.True(await client.Post<bool>("/api/wh/provider/state", new { key = alpha.Id, value = false }));
        Assert.True(await client.Post<bool>("/api/wh/provider/remark", new { key = alpha.Id, value = "checked" }));
        // deletebyid only sets the IsDelete flag: the get route still finds the row and reports
        // IsDelete 1.
        Assert.True(await client.Post<bool>("/api/wh/provider/deletebyid", new { key = alpha.Id, value = true }));
        var read = await client.GetFromJsonAsync<Provider>($"/api/wh/provider/get?id={alpha.Id}");
        Assert.Equal((0, "checked", 1), (read!.State, read.Remark, read.IsDelete));
        // The provider is now flagged deleted, yet the page filtered on state 0 still lists it.
        Assert.Equal(alpha.Id, Assert.Single((await client.Post<Paged<Provider>>("/api/wh/provider/page", new { page = 1, size = 10, state = 0 })).Items).Id);

        // The DELETE route removes the row itself, so deleting it a second time is refused as
        // RecordNotExist.
        Assert.True(await (await client.DeleteAsync($"/api/wh/provider/delete?id={alpha.Id}")).Content.ReadFromJsonAsync<bool>());
        Assert.Equal("RecordNotExist", await client.Refused(HttpMethod.Delete, $"/api/wh/provider/delete?id={alpha.Id}"));
    }

    [Fact]
    public async Task Provider_rules_refuse_duplicate_names_and_bad_keys_and_keep_nulls_on_update()
    {
        var client = factory.User();
        Assert.True(await client.Post<bool>("/api/wh/provider/set", new { name = "Gamma Tools", phone = "9" }));
        // A second provider with the same name is refused without an error code.
        var error = await client.Refused(HttpMethod.Post, "/api/wh/provider/set", new { name = "Gamma Tools" });
        Assert.Null(error); // a plain message, no code
        // A key of 0 is refused as an invalid request, while an unknown non-zero key is refused as
        // a missing record.
        Assert.Equal("InvalidRequest", await client.Refused(HttpMethod.Post, "/api/wh/provider/state", new { key = 0, value = true }));
        Assert.Equal("RecordNotExist", await client.Refused(HttpMethod.Post, "/api/wh/provider/remark", new { key = 123, value = "x" }));

        var gamma = Assert.Single((await client.Post<Paged<Provider>>("/api/wh/provider/page", new { page = 1, size = 10, name = "Gamma" })).Items);
        // The update sends an id but no name or phone. The raw JSON read that follows shows the
        // name and phone keep their stored values instead of being cleared.
        Assert.True(await client.Post<bool>("/api/wh/provider/set", new { id = gamma.Id, remark = "updated", state = 1 }));
        var read = await client.GetFromJsonAsync<JsonElement>($"/api/wh/provider/get?id={gamma.Id}");
        Assert.Equal(("Gamma Tools", "9", "updated"), (read.GetProperty("name").GetString(), read.GetProperty("phone").GetString(), read.GetProperty("remark").GetString()));
    }

    [Fact]
    public async Task Provider_materials_merge_on_provider_and_material_and_refuse_a_clash()
    {
        // User id 9 is what the merged row reports as CreateBy.
        var client = factory.User(userId: 9);
        Assert.True(await client.Post<bool>("/api/wh/provider-material/set", new { providerId = 501, materialId = 1, sampleImage = "a.png" }));
        Assert.True(await client.Post<bool>("/api/wh/provider-material/set", new { providerId = 501, materialId = 2 }));
        // Same provider and material as the first call, so the row is updated in place: two rows
        // remain, and the first now carries the second image.
        Assert.True(await client.Post<bool>("/api/wh/provider-material/set", new { providerId = 501, materialId = 1, sampleImage = "b.png" }));

        // The list route takes an empty filter, so its rows are narrowed here to provider 501.
        var items = (await client.Post<List<ProviderMaterial>>("/api/wh/provider-material/list", new { })).Where(x => x.ProviderId == 501).ToList();
        Assert.Equal(2, items.Count);
        var first = items.Single(x => x.MaterialId == 1);
        Assert.Equal(("b.png", 9L), (first.SampleImage, first.CreateBy));

        var second = items.Single(x => x.MaterialId == 2);
        // Moving the second row onto material 1 would give two rows with the same pair, so it is
        // refused. These routes use lower-case snake error codes, unlike the provider routes.
        Assert.Equal("data_already_exists", await client.Refused(HttpMethod.Post, "/api/wh/provider-material/set", new { id = second.Id, providerId = 501, materialId = 1 }));
        Assert.True(await (await client.DeleteAsync($"/api/wh/provider-material/delete?id={second.Id}")).Content.ReadFromJsonAsync<bool>());
        // The second delete of the same id is refused, so the first removed the row.
        Assert.Equal("data_not_found", await client.Refused(HttpMethod.Delete, $"/api/wh/provider-material/delete?id={second.Id}"));
        Assert.Equal(1, (await client.Post<Paged<ProviderMaterial>>("/api/wh/provider-material/page", new { page = 1, size = 10 })).Items.Count(x => x.ProviderId == 501));
    }
}
