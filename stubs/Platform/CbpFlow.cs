// Stand-in for the CBP approval-flow platform service (the legacy "nucleus" flow), which is another platform server and
// is not rebuilt here: IFlowableService (the flow of one bill, level by level) and ICurrentNucleusService (the flow
// nodes, "nuclei", and the steps taken on a bill). Both keep only what they are given in this process and answer from it.
using System.Collections.Concurrent;
using Furion.DependencyInjection;
using RenneVik.Enums;
using RenneVik.Warehouse;

namespace RenneVik.CBP.Abstraction
{
    /// <summary>流程类型</summary>
    public enum FlowType
    {
        [Description("审批流")] ApprovalFlow = 1,
    }

    /// <summary>流程节点状态</summary>
    public enum NucleusStatus
    {
        [Description("审核中")] UnderReview = 1,
        [Description("审批通过")] ApprovalSuccess = 2,
        [Description("审批通过并转下级")] XApprovalSuccess = 3,
        [Description("审核驳回")] RejectReview = 4,
    }

    /// <summary>单据上的流程动作（记入流程步骤）</summary>
    public enum UpperAction
    {
        [Description("撤销申领")] Withdraw = 1,
        [Description("拒绝发起")] RejectInitiate = 2,
        [Description("再次入库")] InStockAgain = 3,
        [Description("重新领取")] Renew = 4,
        [Description("确认领取")] ConfirmToTake = 5,
    }

    /// <summary>记录一个流程步骤：单据 id、动作、备注</summary>
    public record InsertNucleusRequest(long ApplyId, UpperAction Action, string? Remark);

    /// <summary>流程节点：一组负责人</summary>
    public class Nucleus
    {
        /// <summary>节点 id：负责人 id，逗号分隔</summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>节点名称</summary>
        public string NucleusName { get; set; } = string.Empty;

        /// <summary>负责人姓名，逗号分隔</summary>
        public string Leaders { get; set; } = string.Empty;

        /// <summary>节点级别</summary>
        public int Level { get; set; }

        /// <summary>审核对象类型</summary>
        public SubjectType SubjectType { get; set; }

        /// <summary>节点动作</summary>
        public SubjectTypeAction SubjectTypeAction { get; set; }

        /// <summary>负责人 id</summary>
        public IEnumerable<long> LeaderIds => Id.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(s => long.TryParse(s, out var id) ? id : 0).Where(id => id > 0);
    }

    /// <summary>流程在某一步后的节点</summary>
    public class FlowNode
    {
        /// <summary>节点级别</summary>
        public int Level { get; set; }

        /// <summary>节点区分：1 普通节点；2 else 节点（单据离开审核路径：通过时进入下一环节，驳回时退回发起人）</summary>
        public int Distinguish { get; set; }

        /// <summary>流程状态</summary>
        public NucleusStatus Status { get; set; }

        /// <summary>该级节点（路径外为 null）</summary>
        public Nucleus? Nucleus { get; set; }
    }

    /// <summary>流程步骤记录</summary>
    public record NucleusStep(long ApplyId, UpperAction Action, string? Remark, long UserId, string? UserName, DateTime Time);

    /// <summary>单据的审批流程（旧流程）</summary>
    public interface IFlowableService
    {
        /// <summary>按节点开始（或重新开始）单据 flow.OriginId 的流程，从 startLevel 级开始；nuclei 依次为 startLevel、startLevel+1…级</summary>
        Task StartAsync(WorkFlow flow, IReadOnlyList<Nucleus> nuclei, int startLevel);

        /// <summary>当前级驳回：流程退回下一级（低一级）；退过开始级时回到发起人（else 节点），流程结束。返回驳回的节点；无此流程时 null</summary>
        Task<FlowNode?> DownloadReviewAsync(WorkFlow flow);

        /// <summary>当前级同意：流程进到上一级；最后一级同意后进入 else 节点（仍为审核中，单据交下一环节），再同意则流程以 flow.Status 结束。
        /// 返回（同意的节点，流程现在所在的节点）；无此流程时（null, null）</summary>
        Task<(FlowNode? Current, FlowNode? Next)> DownloadAgreeAsync(WorkFlow flow, bool isNotify = true);
    }

    /// <summary>流程节点服务（旧流程）</summary>
    public interface ICurrentNucleusService
    {
        /// <summary>按路径取节点：路径各级以 '/' 分隔，每级负责人以 ',' 分隔，负责人写作 "用户id" 或 "用户id:姓名"</summary>
        Task<List<Nucleus>> GetByPathAsync(string? path);

        /// <summary>设置审核对象在某一动作上的当前节点</summary>
        Task SetNucleusAsync(Nucleus nucleus);

        /// <summary>审核对象在某一动作上的当前节点；没有时 null</summary>
        Task<Nucleus?> GetCurrentNucleusAsync(SubjectType subjectType, SubjectTypeAction action);

        /// <summary>用户是否为节点负责人</summary>
        Task<bool> IsNucleusLeaderAsync(Nucleus nucleus, long userId, CancellationToken cancellationToken = default);

        /// <summary>同一审核对象在另一动作上的节点；没有时 null</summary>
        Task<Nucleus?> GetNextAsync(Nucleus nucleus, SubjectTypeAction action, CancellationToken cancellationToken = default);

        /// <summary>记录单据上的一个流程步骤</summary>
        Task InsertAsync(NucleusStep step);

        /// <summary>单据的流程步骤，按记录先后</summary>
        Task<IReadOnlyList<NucleusStep>> GetStepsAsync(long applyId);
    }

    /// <summary>Stand-in for the CBP flow service: keeps, per bill (OriginId), the nodes and the level the flow is at.</summary>
    public class FlowableService : IFlowableService, ISingleton
    {
        private sealed class Flow
        {
            public required WorkFlow Start { get; init; }
            public required IReadOnlyList<Nucleus> Nuclei { get; init; }
            public required int StartLevel { get; init; }
            public int Level { get; set; }
            public NucleusStatus? EndStatus { get; set; }
            public List<(WorkFlow Flow, bool IsNotify, FlowNode Node)> History { get; } = [];
            public int LastLevel => StartLevel + Nuclei.Count - 1;
            public Nucleus? At(int level) => level >= StartLevel && level <= LastLevel ? Nuclei[level - StartLevel] : null;
        }

        private readonly ConcurrentDictionary<long, Flow> _flows = new();

        public Task StartAsync(WorkFlow flow, IReadOnlyList<Nucleus> nuclei, int startLevel)
        {
            if (nuclei.Count == 0) throw new ArgumentException("A flow needs at least one node.", nameof(nuclei));
            _flows[flow.OriginId] = new Flow { Start = flow, Nuclei = nuclei.ToList(), StartLevel = startLevel, Level = startLevel };
            return Task.CompletedTask;
        }

        public Task<FlowNode?> DownloadReviewAsync(WorkFlow flow)
        {
            if (!_flows.TryGetValue(flow.OriginId, out var f)) return Task.FromResult<FlowNode?>(null);
            lock (f)
            {
                if (f.EndStatus != null) return Task.FromResult<FlowNode?>(null);
                var node = new FlowNode { Level = f.Level, Nucleus = f.At(f.Level), Status = NucleusStatus.RejectReview, Distinguish = 1 };
                if (f.Level <= f.StartLevel)
                {
                    // Back past the first level: the bill returns to whoever started it and the flow ends.
                    node.Distinguish = 2;
                    f.EndStatus = NucleusStatus.RejectReview;
                }
                else if (f.Level > f.LastLevel) f.Level = f.LastLevel; // from the else node back to the last level
                else f.Level--;
                f.History.Add((flow, false, node));
                return Task.FromResult<FlowNode?>(node);
            }
        }

        public Task<(FlowNode? Current, FlowNode? Next)> DownloadAgreeAsync(WorkFlow flow, bool isNotify = true)
        {
            if (!_flows.TryGetValue(flow.OriginId, out var f)) return Task.FromResult<(FlowNode?, FlowNode?)>((null, null));
            lock (f)
            {
                if (f.EndStatus != null) return Task.FromResult<(FlowNode?, FlowNode?)>((null, null));
                var current = new FlowNode { Level = f.Level, Nucleus = f.At(f.Level), Status = NucleusStatus.UnderReview, Distinguish = f.Level > f.LastLevel ? 2 : 1 };
                FlowNode next;
                if (f.Level < f.LastLevel)
                {
                    f.Level++;
                    next = new FlowNode { Level = f.Level, Nucleus = f.At(f.Level), Status = NucleusStatus.UnderReview, Distinguish = 1 };
                }
                else if (f.Level == f.LastLevel)
                {
                    // The last level agreed: the bill leaves the path through the else node and is still under review there.
                    f.Level++;
                    next = new FlowNode { Level = f.Level, Status = NucleusStatus.UnderReview, Distinguish = 2 };
                }
                else
                {
                    // Agreed at the else node: the flow ends with the status asked for.
                    var status = flow.Status is NucleusStatus.ApprovalSuccess or NucleusStatus.XApprovalSuccess ? flow.Status : NucleusStatus.ApprovalSuccess;
                    f.EndStatus = status;
                    next = new FlowNode { Level = f.Level, Status = status, Distinguish = 2 };
                }
                current.Status = next.Status;
                f.History.Add((flow, isNotify, next));
                return Task.FromResult<(FlowNode?, FlowNode?)>((current, next));
            }
        }
    }

    /// <summary>Stand-in for the CBP nucleus service: keeps the current node per (subject, action) as set through
    /// SetNucleusAsync, and the steps recorded per bill through InsertAsync.</summary>
    public class CurrentNucleusService : ICurrentNucleusService, ISingleton
    {
        private readonly ConcurrentDictionary<(SubjectType, SubjectTypeAction), Nucleus> _nuclei = new();
        private readonly ConcurrentDictionary<long, List<NucleusStep>> _steps = new();

        public Task<List<Nucleus>> GetByPathAsync(string? path)
        {
            var levels = (path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var result = new List<Nucleus>();
            foreach (var level in levels)
            {
                var leaders = level.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(l => l.Split(':', 2, StringSplitOptions.TrimEntries))
                    .Select(p => (Ok: long.TryParse(p[0], out var id) && id > 0, Id: p[0], Name: p.Length > 1 && p[1].Length > 0 ? p[1] : p[0]))
                    .ToList();
                if (leaders.Count == 0 || leaders.Any(l => !l.Ok)) return Task.FromResult(new List<Nucleus>()); // not a path
                var names = string.Join(",", leaders.Select(l => l.Name));
                result.Add(new Nucleus { Id = string.Join(",", leaders.Select(l => l.Id)), NucleusName = names, Leaders = names });
            }
            return Task.FromResult(result);
        }

        public Task SetNucleusAsync(Nucleus nucleus)
        {
            _nuclei[(nucleus.SubjectType, nucleus.SubjectTypeAction)] = nucleus;
            return Task.CompletedTask;
        }

        public Task<Nucleus?> GetCurrentNucleusAsync(SubjectType subjectType, SubjectTypeAction action) =>
            Task.FromResult(_nuclei.TryGetValue((subjectType, action), out var n) ? n : null);

        public Task<bool> IsNucleusLeaderAsync(Nucleus nucleus, long userId, CancellationToken cancellationToken = default) =>
            Task.FromResult(userId > 0 && nucleus.LeaderIds.Contains(userId));

        public Task<Nucleus?> GetNextAsync(Nucleus nucleus, SubjectTypeAction action, CancellationToken cancellationToken = default) =>
            GetCurrentNucleusAsync(nucleus.SubjectType, action);

        public Task InsertAsync(NucleusStep step)
        {
            var list = _steps.GetOrAdd(step.ApplyId, _ => []);
            lock (list) list.Add(step);
            return Task.CompletedTask;
        }

        public Task<IReadOnlyList<NucleusStep>> GetStepsAsync(long applyId)
        {
            if (!_steps.TryGetValue(applyId, out var list)) return Task.FromResult<IReadOnlyList<NucleusStep>>([]);
            lock (list) return Task.FromResult<IReadOnlyList<NucleusStep>>(list.ToList());
        }
    }
}
