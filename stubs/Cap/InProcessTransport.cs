// Stands in for a CAP message-broker transport (no broker can be had here): CAP's ITransport, IConsumerClientFactory
// and IConsumerClient over InProcessBroker's in-memory queues.
using System.Threading.Channels;
using DotNetCore.CAP.Messages;
using DotNetCore.CAP.Transport;

namespace DotNetCore.CAP.InProcess;

/// <summary>CAP's sender side: hands a published message to the broker. Never fails (a topic nobody
/// subscribed to is simply parked, like an exchange with no bound queue).</summary>
public sealed class InProcessTransport(InProcessBroker broker) : ITransport
{
    public BrokerAddress BrokerAddress => InProcessBroker.Address;

    public Task<OperateResult> SendAsync(TransportMessage message)
    {
        broker.Publish(message);
        return Task.FromResult(OperateResult.Success);
    }
}

public sealed class InProcessConsumerClientFactory(InProcessBroker broker) : IConsumerClientFactory
{
    public Task<IConsumerClient> CreateAsync(string groupName, byte groupConcurrent)
        => Task.FromResult<IConsumerClient>(new InProcessConsumerClient(broker, groupName, groupConcurrent));
}

/// <summary>One CAP consumer of a group. CAP stores each received message and then commits it; it retries
/// failed subscriber runs from storage, so Commit is a plain acknowledge. Reject (CAP could not store the
/// message) puts the message back on its queue after a second.</summary>
public sealed class InProcessConsumerClient : IConsumerClient
{
    private static readonly TimeSpan RequeueDelay = TimeSpan.FromSeconds(1);

    private readonly InProcessBroker _broker;
    private readonly string _group;
    private readonly byte _concurrent;
    private readonly SemaphoreSlim _slots;
    private readonly List<Channel<TransportMessage>> _queues = new();

    public InProcessConsumerClient(InProcessBroker broker, string group, byte groupConcurrent)
    {
        _broker = broker;
        _group = group;
        _concurrent = groupConcurrent;
        _slots = new SemaphoreSlim(Math.Max(1, (int)groupConcurrent));
    }

    public BrokerAddress BrokerAddress => InProcessBroker.Address;
    public Func<TransportMessage, object, Task> OnMessageCallback { get; set; }
    public Action<LogMessageEventArgs> OnLogCallback { get; set; }

    public Task<ICollection<string>> FetchTopicsAsync(IEnumerable<string> topicNames)
        => Task.FromResult<ICollection<string>>(topicNames.Distinct().ToList());

    public Task SubscribeAsync(IEnumerable<string> topics)
    {
        lock (_queues)
            foreach (var topic in topics.Distinct())
            {
                var queue = _broker.Bind(topic, _group);
                if (!_queues.Contains(queue)) _queues.Add(queue);
            }
        return Task.CompletedTask;
    }

    /// <summary>Runs until cancelled (then throws OperationCanceledException, as CAP expects).</summary>
    public async Task ListeningAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        Channel<TransportMessage>[] queues;
        lock (_queues) queues = _queues.ToArray();
        if (queues.Length == 0) await Task.Delay(Timeout.Infinite, cancellationToken);
        await Task.WhenAll(queues.Select(q => PumpAsync(q, cancellationToken)));
        cancellationToken.ThrowIfCancellationRequested();
    }

    private async Task PumpAsync(Channel<TransportMessage> queue, CancellationToken ct)
    {
        await Task.Yield();
        await foreach (var message in queue.Reader.ReadAllAsync(ct))
        {
            await _slots.WaitAsync(ct);
            var delivery = new Delivery(queue, message);
            if (_concurrent > 0) _ = Task.Run(() => DeliverAsync(delivery));
            else await DeliverAsync(delivery);
        }
    }

    private async Task DeliverAsync(Delivery delivery)
    {
        try
        {
            var copy = InProcessBroker.ForGroup(delivery.Message, _group);
            if (OnMessageCallback != null) await OnMessageCallback(copy, delivery);
        }
        catch
        {
            // CAP handles its own errors and rejects; anything escaping here is dropped like a poisoned message.
        }
        finally
        {
            _slots.Release();
        }
    }

    public Task CommitAsync(object sender) => Task.CompletedTask;

    public Task RejectAsync(object sender)
    {
        if (sender is Delivery d)
            _ = Task.Delay(RequeueDelay).ContinueWith(_ => d.Queue.Writer.TryWrite(d.Message), TaskScheduler.Default);
        return Task.CompletedTask;
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask; // queues belong to the broker, shared by the group

    /// <summary>The "sender" CAP passes back to Commit/Reject.</summary>
    private sealed record Delivery(Channel<TransportMessage> Queue, TransportMessage Message);
}
