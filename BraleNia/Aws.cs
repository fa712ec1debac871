/*
 * Produces request signatures from server-corrected time. ServerTimeProvider estimates the offset
 * between the local and server clocks from an HTTP Date header. MobileAuthProvider turns that time
 * into Unix seconds and signs it with an HMAC-SHA256 keyed by the secret. BraleniaApiToken only
 * wraps a token string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Services;

namespace BraleNia;

public class BraleniaApiToken
{
    public readonly string Value;

    public BraleniaApiToken(string value)
    {
        Value = value;
    }
}

public class MobileAuthProvider
{
    private readonly ServerTimeProvider _serverTimeProvider;
    private readonly string _secretKey;

    public MobileAuthProvider(
        ServerTimeProvider serverTimeProvider,
        string secretKey)
    {
        _serverTimeProvider = serverTimeProvider;
        _secretKey = secretKey;
    }

    public async Task<string> GetSignAsync()
    {
        var time = await _serverTimeProvider.GetTimeAsync();
        // Whole seconds since the Unix epoch; the int cast drops any fraction.
        var epochTime = (int)(time - DateTime.UnixEpoch).TotalSeconds;
        return GetSign(epochTime, _secretKey);
    }

    /// <summary>
    /// One HMACSHA256 per distinct secret key, created on first use and kept for the process
    /// lifetime. Requests are signed on thread-pool threads, so the dictionary and each instance
    /// are used under a lock on the dictionary.
    /// </summary>
    private static readonly Dictionary<string, HMACSHA256> _hmac = [];

    /// <summary>
    /// Takes the 8 bytes of unixTime in the platform's byte order, then a ':' byte, then 10 ASCII
    /// hex characters from the hash, 19 bytes in all. Base64 turns 19 bytes into 28 characters
    /// ending in two '=' signs, and trimming leaves 26.
    /// </summary>
    public static string GetSign(long unixTime, string secretKey)
    {
        var bytes = BitConverter.GetBytes(unixTime);
        byte[] shaBytes;
        lock (_hmac)
        {
            if (!_hmac.TryGetValue(secretKey, out var hmac))
            {
                hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
                _hmac[secretKey] = hmac;
            }
            shaBytes = hmac.ComputeHash(bytes);
        }
        var list = new List<byte>();
        list.AddRange(bytes);
        list.Add((byte)':');
        // Only 5 of the 32 hash bytes are kept, each written as two lowercase hex digits, so 0x0A
        // adds '0' and 'a'.
        var hashPrefix = shaBytes.Take(5);
        foreach (var hashByte in hashPrefix)
        {
            var hex = hashByte.ToString("x2");
            list.Add((byte)hex[0]);
            list.Add((byte)hex[1]);
        }
        return Convert.ToBase64String(list.ToArray()).TrimEnd('=');
    }
}

public class NetworkThrottling
{
    public static void TryFail()
    {
    }
}

public class ServerTimeProvider
{
    private readonly string _url;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Estimated server-minus-local clock offset; null forces a new measurement on the next call.
    /// </summary>
    private TimeSpan? _diff;
    /// <summary>
    /// Round-trip time of the last measurement, which bounds the error of the midpoint estimate.
    /// </summary>
    private TimeSpan _error;
    private DateTimeOffset _lastUpdate;

    public ServerTimeProvider(
        string url,
        HttpClient httpClient)
    {
        _url = url;
        _httpClient = httpClient;
    }

    private static readonly TimeSpan ExpireTimeout = TimeSpan.FromSeconds(90);
    private static readonly TimeSpan ErrorLimit = TimeSpan.FromSeconds(30);

    private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

    public async Task<DateTimeOffset> GetTimeAsync()
    {
        try
        {
            // Reuse the cached offset only while the last measured round trip was under 30
            // seconds and the measurement is less than 90 seconds old.
            if (_diff != null && _error < ErrorLimit && DateTimeOffset.UtcNow - _lastUpdate < ExpireTimeout)
            {
                return DateTimeOffset.UtcNow + _diff.Value;
            }

            var request = new HttpRequestMessage(HttpMethod.Head, _url);
            var time1 = DateTimeOffset.UtcNow;
            var response = await _httpClient.SendAsync(request);
            var time2 = DateTimeOffset.UtcNow;
            if (response.Headers.Date is { } serverTime)
            {
                // Assumes the server stamped its Date at the middle of the round trip. With time1
                // at 10:00:00.0, time2 at 10:00:00.4 and a Date of 10:00:05, middle is 10:00:00.2,
                // _diff is 4.8 seconds and _error is 0.4 seconds.
                var middle = time1 + (time2 - time1) / 2;
                _diff = serverTime - middle;
                _error = time2 - time1;
                _lastUpdate = time2;
                Log.Info($"time1:{time1}");
                Log.Info($"time2:{time2}");
                Log.Info($"serverTime:{serverTime}");
                Log.Info($"diff:{_diff}");
                Log.Info($"error:{_error}");
                return DateTimeOffset.UtcNow + _diff.Value;
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }

        // Without a Date header, or after an exception, plain local UTC time is returned and
        // nothing new is cached.
        return DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Clearing only _diff is enough to make the next GetTimeAsync call send a new request.
    /// </summary>
    public void Invalidate() { _diff = null; }
}
