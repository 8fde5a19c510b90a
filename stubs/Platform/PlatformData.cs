// What the other platform services (the stand-ins in this folder) would answer: read at start from platform-data.json
// beside the program when present. Each section fills its stand-in's store through the stand-in's own members.
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RenneVik.Authentification.Client;
using RenneVik.Client;
using RenneVik.Labor.Abstraction;
using RenneVik.Labor.Response;
using RenneVik.Project.Integration.Authenticate;

namespace RenneVik.Warehouse;

public static class PlatformData
{
    public static void Load(IServiceProvider services, string path)
    {
        if (!File.Exists(path)) return;
        var data = JObject.Parse(File.ReadAllText(path));
        IEnumerable<JToken> Section(string name) => data[name] ?? new JArray();
        foreach (var p in Section("projects"))
            services.GetRequiredService<ProjectClient>().Set((long)p["id"], (string)p["name"], (string)p["adminDomain"]);
        foreach (var g in Section("grants"))
            services.GetRequiredService<AuthClient>().Grant((string)g["menuOrPermission"], (long)g["userId"], (string)g["name"]);
        foreach (var g in Section("projectGrants"))
            services.GetRequiredService<WarehouseAuthenticator>().Grant((long)g["userId"], g["projectIds"]!.ToObject<long[]>()!);
        foreach (var p in Section("personnel"))
            services.GetRequiredService<PersonnelService>().Set(p.ToObject<PersonnelKeyItemResponse>()!);
        foreach (var v in Section("shopFloorVolumes"))
            services.GetRequiredService<WarehousingsService>().Record((int)v["shopFloor"], (decimal)v["volume"]);
        var purchasing = services.GetRequiredService<PurchasePlatformService>();
        foreach (var r in Section("requisitions")) purchasing.Add(r.ToObject<PurchaseRequisitionItemResponse>()!, (long)r["projectId"]);
        foreach (var i in Section("planItems")) purchasing.Add(i.ToObject<PurchasePlanItemsResponse>()!, (long)i["projectId"]);
    }
}
