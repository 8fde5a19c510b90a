/*
 * Tests workflow records through the HTTP set, get, list and delete endpoints and through the CAP
 * Set and Sync topics. Each test uses its own subject id (700 and 800) and reads records back by
 * filtering the full list on it. The message test polls with Eventually because the handlers run
 * in the background, and it checks CAP's published table for the sync result.
 */
using System.Net.Http.Json;
using DotNetCore.CAP;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace Warehouse.Tests;

[Collection(nameof(WarehouseCollection))]
public class WorkflowRecordTests(WarehouseFactory factory)
{
    private record Record(long Id, int Status, string StatusName, string? Result, long SubjectId, long CreateBy);

    /// <summary>
    /// The list is posted with an empty filter, so subjects are matched on the client.
    /// </summary>
    private async Task<List<Record>> Subject(HttpClient client, long subjectId) =>
        (await client.Post<List<Record>>("/api/wh/workflow-record/list", new { })).Where(r => r.SubjectId == subjectId).ToList();

    [Fact]
    public async Task Workflow_records_are_set_read_and_deleted_over_http()
    {
        var client = factory.User(userId: 3);
        // Both records share subject 700, and CreateBy comes from the X-User-Id header of user 3.
        Assert.True(await client.Post<bool>("/api/wh/workflow-record/set", new { status = 1, statusName = "Pending", subjectType = 5, subjectId = 700, result = "begun" }));
        Assert.True(await client.Post<bool>("/api/wh/workflow-record/set", new { status = 2, statusName = "Passed", subjectType = 5, subjectId = 700 }));
        var records = await Subject(client, 700);
        Assert.Equal(2, records.Count);
        Assert.All(records, r => Assert.Equal(3, r.CreateBy));

        var pending = records.Single(r => r.Status == 1);
        // Setting with an id updates the existing record rather than adding one.
        Assert.True(await client.Post<bool>("/api/wh/workflow-record/set", new { id = pending.Id, status = 3, statusName = "Rejected", subjectType = 5, subjectId = 700 }));
        var read = await client.GetFromJsonAsync<Record>($"/api/wh/workflow-record/get?id={pending.Id}");
        // StatusName is never updated (IsOnlyIgnoreUpdate); a null Result keeps the stored one.
        Assert.Equal((3, "Pending", "begun", 700L), (read!.Status, read.StatusName, read.Result, read.SubjectId));

        // The first delete answers true, and deleting the same id again is refused with D0005.
        Assert.True(await (await client.DeleteAsync($"/api/wh/workflow-record/delete?id={pending.Id}")).Content.ReadFromJsonAsync<bool>());
        Assert.Equal("D0005", await client.Refused(HttpMethod.Delete, $"/api/wh/workflow-record/delete?id={pending.Id}"));
        Assert.Single(await Subject(client, 700));
    }

    [Fact]
    public async Task Workflow_records_arrive_by_message_and_a_sync_publishes_its_result()
    {
        // This is the default user of project 1.
        var client = factory.User();
        var publisher = factory.Services.GetRequiredService<ICapPublisher>();
        await publisher.PublishAsync("RenneVik.Warehouse.WorkflowRecord:Set",
            new SetWorkflowRecordRequest { Status = 1, StatusName = "Pending", SubjectId = 800 });
        await HttpExtensions.Eventually(async () => (await Subject(client, 800)).Count == 1);

        // The sync data has no BusinessId, so it adds a second record for subject 800, and its
        // result goes to ResultEventId.
        await publisher.PublishAsync("RenneVik.Warehouse.WorkflowRecord:Sync", new SyncRequest<SetWorkflowRecordRequest>
        {
            Id = 42, TableName = "flow", ResultEventId = "Other.System:SyncResult",
            Data = new SetWorkflowRecordRequest { Status = 2, StatusName = "Passed", SubjectId = 800 },
        });
        await HttpExtensions.Eventually(async () => (await Subject(client, 800)).Count == 2);
        // The LIKE checks only that a BusinessId key appears in the content of the result message.
        await HttpExtensions.Eventually(() => Task.FromResult(factory.Scalar<long>(
            "SELECT COUNT(*) FROM cap.published WHERE \"Name\" = 'Other.System:SyncResult' AND \"Content\" LIKE '%\"BusinessId\":%'") == 1));
    }
}
