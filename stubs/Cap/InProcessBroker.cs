// Stands in for a CAP message-broker transport (no broker can be had here): the in-process "broker" that keeps
// one queue per topic and subscribing group, so every group subscribed to a topic gets its own copy of a message.
using System.Collections.Concurrent;
using System.Threading.Channels;
using DotNetCore.CAP.Messages;
using DotNetCore.CAP.Transport;

namespace DotNetCore.CAP.InProcess;

/// <summary>Topic routing for one host (registered as a singleton). Not thread-affine; cheap locking.</summary>
public sealed class InProcessBroker
{
    /// <summary>Messages kept per topic while no group has subscribed to it yet (startup race, external topics).</summary>
    public const int MaxUnboundPerTopic = 1000;

    public static readonly BrokerAddress Address = new("InProcess", "local");

    private readonly object _gate = new();
    // topic -> group -> queue
    private readonly Dictionary<string, Dictionary<string, Channel<TransportMessage>>> _topics = new();
    private readonly Dictionary<string, Queue<TransportMessage>> _unbound = new();

    /// <summary>Routes a message (by its cap-msg-name header) to every group subscribed to that topic.
    /// Returns how many group queues got it; 0 means it was parked (no subscriber yet).</summary>
    public int Publish(TransportMessage message)
    {
        var topic = message.GetName();
        var copy = new TransportMessage(new Dictionary<string, string>(message.Headers), message.Body.ToArray());
        lock (_gate)
        {
            if (_topics.TryGetValue(topic, out var groups) && groups.Count > 0)
            {
                foreach (var (group, queue) in groups) queue.Writer.TryWrite(ForGroup(copy, group));
                return groups.Count;
            }
            if (!_unbound.TryGetValue(topic, out var parked)) _unbound[topic] = parked = new Queue<TransportMessage>();
            if (parked.Count >= MaxUnboundPerTopic) parked.Dequeue();
            parked.Enqueue(copy);
            return 0;
        }
    }

    /// <summary>The queue of <paramref name="group"/> for <paramref name="topic"/>; clients of one group share it
    /// (competing consumers). The first group to bind a topic takes the messages parked for it.</summary>
    public Channel<TransportMessage> Bind(string topic, string group)
    {
        lock (_gate)
        {
            if (!_topics.TryGetValue(topic, out var groups)) _topics[topic] = groups = new Dictionary<string, Channel<TransportMessage>>();
            if (groups.TryGetValue(group, out var queue)) return queue;
            groups[group] = queue = Channel.CreateUnbounded<TransportMessage>();
            if (_unbound.Remove(topic, out var parked))
                foreach (var m in parked) queue.Writer.TryWrite(ForGroup(m, group));
            return queue;
        }
    }

    /// <summary>Topics with at least one subscribed group.</summary>
    public IReadOnlyCollection<string> BoundTopics { get { lock (_gate) return _topics.Keys.ToArray(); } }

    /// <summary>Each delivery gets its own header dictionary (CAP writes into it) carrying the receiving group.</summary>
    internal static TransportMessage ForGroup(TransportMessage m, string group)
    {
        var headers = new Dictionary<string, string>(m.Headers) { [Headers.Group] = group };
        return new TransportMessage(headers, m.Body);
    }
}
