using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;

namespace Warehouse.Tests;

/// <summary>
/// Starts the real program on the test database warehouse_test, recreated once per run.
/// </summary>
public class WarehouseFactory : WebApplicationFactory<Program>
{
    public const string ServerConnection = "Host=127.0.0.1;Port=5432;Username=warehouse;Password=warehouse";
    /// <summary>The test database (WAREHOUSE_TEST_DB overrides its name, so two runs can work side by side).</summary>
    public static readonly string Database = Environment.GetEnvironmentVariable("WAREHOUSE_TEST_DB") ?? "warehouse_test";
    public static readonly string ConnectionString = ServerConnection + ";Database=" + Database;

    public WarehouseFactory()
    {
        using (var connection = new NpgsqlConnection(ServerConnection + ";Database=postgres"))
        {
            connection.Open();
            using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", connection);
            drop.ExecuteNonQuery();
            using var create = new NpgsqlCommand($"CREATE DATABASE {Database}", connection);
            create.ExecuteNonQuery();
        }
        Environment.SetEnvironmentVariable("ConnectionStrings__Default", ConnectionString);
    }

    /// <summary>A client that sends the sign-in headers of a user of project 1.</summary>
    public HttpClient User(long userId = 7, string name = "tester", long projectId = 1)
    {
        var client = CreateClient();
        client.DefaultRequestHeaders.Add("X-User-Id", userId.ToString());
        client.DefaultRequestHeaders.Add("X-User-Name", Uri.EscapeDataString(name));
        client.DefaultRequestHeaders.Add("X-Project-Id", projectId.ToString());
        client.DefaultRequestHeaders.Add("X-Project-Name", "project");
        return client;
    }

    public T Scalar<T>(string sql)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return (T)command.ExecuteScalar()!;
    }
}

public static class HttpExtensions
{
    /// <summary>POSTs <paramref name="body"/> as JSON and reads the answer as T (failing on a non-success status).</summary>
    public static async Task<T> Post<T>(this HttpClient client, string url, object body)
    {
        var response = await client.PostAsJsonAsync(url, body);
        Assert.True(response.IsSuccessStatusCode, $"{url}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>Sends a request that the code refuses and returns the error code of its 400 answer.</summary>
    public static async Task<string?> Refused(this HttpClient client, HttpMethod method, string url, object? body = null)
    {
        var response = await client.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) });
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>()).GetProperty("code").GetString();
    }

    /// <summary>Waits until <paramref name="check"/> holds (messages are handled in the background).</summary>
    public static async Task Eventually(Func<Task<bool>> check)
    {
        for (var i = 0; i < 100 && !await check(); i++) await Task.Delay(100);
        Assert.True(await check());
    }
}

public record Paged<T>(List<T> Items, int Total, int PageSize);

[CollectionDefinition(nameof(WarehouseCollection))]
public class WarehouseCollection : ICollectionFixture<WarehouseFactory> { }
