// Stand-in for the labour module's personnel service (IPersonnelService, another platform service that can't be had
// here), used for the phone of whoever holds a tool: it answers the personnel put in through Set.
using System.Collections.Concurrent;
using Furion.DependencyInjection;

namespace RenneVik.Labor.Response
{
    /// <summary>人员（键项）</summary>
    public class PersonnelKeyItemResponse
    {
        public long PersonnelId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }
}

namespace RenneVik.Labor.Abstraction
{
    using RenneVik.Labor.Response;

    /// <summary>劳务人员</summary>
    public interface IPersonnelService
    {
        Task<IEnumerable<PersonnelKeyItemResponse>> GetKeyItemsAsync(List<long> personnelIds, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in: answers the personnel put in through Set.</summary>
    public class PersonnelService : IPersonnelService, ISingleton
    {
        private readonly ConcurrentDictionary<long, PersonnelKeyItemResponse> _people = new();

        public void Set(PersonnelKeyItemResponse person) => _people[person.PersonnelId] = person;

        public Task<IEnumerable<PersonnelKeyItemResponse>> GetKeyItemsAsync(List<long> personnelIds, CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<PersonnelKeyItemResponse>>((personnelIds ?? []).Distinct()
                .Where(_people.ContainsKey).Select(id => _people[id]).ToList());
    }
}
