// Stand-in for Yitter.IdGenerator (not served here): a time-ordered 64-bit id generator
// (milliseconds since 2020-01-01, then a 12-bit sequence within the same millisecond).
namespace Yitter.IdGenerator;

public static class YitIdHelper
{
    private static readonly DateTime Epoch = new(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private static readonly object Gate = new();
    private static long _lastMs;
    private static long _sequence;

    public static long NextId()
    {
        lock (Gate)
        {
            var ms = (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
            if (ms <= _lastMs)
            {
                ms = _lastMs;
                if (++_sequence > 0xFFF) { ms = ++_lastMs; _sequence = 0; }
            }
            else _sequence = 0;
            _lastMs = ms;
            return (ms << 12) | _sequence;
        }
    }
}
