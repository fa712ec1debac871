/*
 * Wraps a book-pricing and account REST API behind typed async methods. Public methods build a
 * path and, where needed, a dictionary payload that JsonParser encodes. The private PostAsync,
 * GetAsync and SendRequestAsync overloads funnel every call into the core SendRequestAsync. That
 * method resolves the URL, adds a Mobile-Auth2 signature and an optional bearer token, and sends
 * the request over one shared HttpClient. Failures surface as BraleNiaApiException passed through
 * TrackError; typed calls parse the body as JSON, map it with an IDataMapper and raise
 * DataReceived with the result.
 */
using Utils;
using Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BraleNia;

public class BraleNiaApiService
{
    // BRALENIA_API_ORIGIN (e.g. http://127.0.0.1:5080) points the app at another server.
    private static string ApiOrigin() => Environment.GetEnvironmentVariable("BRALENIA_API_ORIGIN") is { Length: > 0 } origin ? origin.TrimEnd('/') : "https://api.bralenia.example";
    public readonly string ApiHost = new Uri(ApiOrigin()).Authority;
    public readonly string BaseApiLink = ApiOrigin() + "/v4";

    private readonly ApiDataMapperProvider _dataMapperProvider;
    private readonly JsonParser _encoder = new();
    /// <summary>
    /// One instance serves every request, and the constructor hands the same instance to the server
    /// time provider.
    /// </summary>
    private readonly HttpClient _httpClient = new();
    private readonly ServerTimeProvider _serverTimeProvider;
    private readonly MobileAuthProvider _mobileAuthProvider;

    public ApiDataMapperProvider DataMapperProvider => _dataMapperProvider;

    public event Action<string, object>? DataReceived;
    private Action<Exception>? ErrorOccurred;

    /// <summary>
    /// Set only while ErrorOccurred runs, so an error raised from inside a handler is returned
    /// without notifying again instead of recursing.
    /// </summary>
    private bool _trackErrorInProgress;

    private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

    public BraleNiaApiService()
    {
        _dataMapperProvider = new();
        _serverTimeProvider = new(ApiOrigin(), _httpClient);
        _mobileAuthProvider = new(_serverTimeProvider, "YOUR_MOBILE_AUTH_SECRET");
    }

    /// <summary>
    /// Returns the exception it was given so callers can write throw TrackError(...); an exception
    /// thrown by a handler is swallowed, and the finally block always clears the guard flag.
    /// </summary>
    private TError TrackError<TError>(TError e)
        where TError : Exception
    {
        if (_trackErrorInProgress)
            return e;

        try
        {
            _trackErrorInProgress = true;
            ErrorOccurred?.Invoke(e);
        }
        catch
        {
        }
        finally
        {
            _trackErrorInProgress = false;
        }

        return e;
    }

    private HttpClient GetHttpClient()
    {
        return _httpClient;
    }

    /// <summary>
    /// A leading slash is appended directly, an absolute http or https URL passes through
    /// unchanged, and anything else gets a slash inserted: "auth" and "/auth" both become
    /// BaseApiLink + "/auth".
    /// </summary>
    private string CompleteUrl(string endpoint)
    {
        if (endpoint.StartsWith("/"))
            return BaseApiLink + endpoint;

        if (endpoint.StartsWith("https://") || endpoint.StartsWith("http://"))
            return endpoint;

        return BaseApiLink + "/" + endpoint;
    }

    /// <summary>
    /// Called for success and error statuses alike, so an error body can be carried in the
    /// exception; the logged figure is the string length in characters.
    /// </summary>
    private async Task<string> ReadContent(HttpResponseMessage response)
    {
        using var stream = response.Content.ReadAsStream();
        using var reader = new StreamReader(stream);
        var output = await reader.ReadToEndAsync();
        Log.Debug($"response.Content: {output.Length} bytes");

        return output;
    }

    private async Task<(string, HttpStatusCode)> SendRequestAsync(HttpMethod method, string endpoint, BraleniaApiToken? token, string? content)
    {
        var url = CompleteUrl(endpoint);
        Log.Debug($"{method} {url}");
        var req = new HttpRequestMessage(method, url);

        // A fresh signature is awaited for every request, before the bearer token or body are
        // attached.
        var mobileAuth = await _mobileAuthProvider.GetSignAsync();
        Log.Debug($"Mobile-Auth2: {mobileAuth}");
        req.Headers.Add("Mobile-Auth2", mobileAuth);

        if (token != null)
        {
            var auth = new AuthenticationHeaderValue("Bearer", token.Value);
            Log.Debug("auth: " + auth.Scheme);
            req.Headers.Authorization = auth;
        }

        if (content != null)
        {
            Log.Debug($"content: {content.Length} chars");
            req.Content = new StringContent(content, Encoding.UTF8, "application/json");
        }

        var httpClient = GetHttpClient();

        HttpResponseMessage response;
        // Only transport failures are caught here and wrapped in BraleNiaApiException; HTTP error
        // statuses do not throw from SendAsync and are handled below.
        try
        {
            response = await httpClient.SendAsync(req);
            NetworkThrottling.TryFail();
        }
        catch (Exception e)
        {
            throw TrackError(new BraleNiaApiException(e));
        }

        // The body is read before the status check because the error path needs it for the log and
        // the exception.
        var responseContent = await ReadContent(response);

        if (!response.IsSuccessStatusCode)
        {
            // Every non-success status invalidates the server time provider before throwing, so
            // the next request is signed after that reset.
            _serverTimeProvider.Invalidate();
            Log.Debug($"responseContent: {responseContent}");
            throw TrackError(new BraleNiaApiException(response, responseContent));
        }

        return (responseContent, response.StatusCode);
    }

    /// <summary>
    /// The endpoint passed in, not the completed URL, is the DataReceived key; a null mapping
    /// result returns null without raising the event, and a body that is not valid JSON makes
    /// JsonNode.Parse throw outside TrackError.
    /// </summary>
    private async Task<TData?> SendRequestAsync<TData>(HttpMethod method, string endpoint, IDataMapper mapper,
        BraleniaApiToken? token, string? content = null)
    {
        var response = await SendRequestAsync(method, endpoint, token, content);
        var node = System.Text.Json.Nodes.JsonNode.Parse(response.Item1);
        var data = mapper.Get<TData>(node);
        if (data != null)
        {
            DataReceived?.Invoke(endpoint, data);
        }
        
        return data;
    }

    /// <summary>
    /// Encodes the payload to JSON and delegates to the string overload above.
    /// </summary>
    private async Task<TData?> SendRequestAsync<TData>(HttpMethod method, string endpoint, IDataMapper mapper,
        BraleniaApiToken? token, Dictionary<string, object> payload)
    {
        var json = _encoder.Encode(payload);
        return await SendRequestAsync<TData>(method, endpoint, mapper, token, json);
    }

    public async Task EmailBookshelf(string email, IEnumerable<string> isbns)
    {
        await PostAsync("/bookshelf", new Dictionary<string, object>()
        {
            ["email"] = email,
            ["isbns"] = isbns.ToList(),
        });
    }

    public async Task EmailUs(string name, string email, string message)
    {
        await PostAsync("/contacts", new Dictionary<string, object>()
        {
            ["fullName"] = name,
            ["email"] = email,
            ["comments"] = message,
        });
    }

    /// <summary>
    /// A two-argument call binds to this overload because it needs no default argument; passing a
    /// token selects the next overload, which also returns the status code.
    /// </summary>
    private async Task<string> PostAsync(string endpoint, Dictionary<string, object> payload)
    {
        var json = _encoder.Encode(payload);
        var (response, _) = await SendRequestAsync(HttpMethod.Post, endpoint, null, json);
        return response;
    }

    private async Task<(string, HttpStatusCode)> PostAsync(string endpoint, Dictionary<string, object> payload, BraleniaApiToken? token = null)
    {
        var json = _encoder.Encode(payload);
        return await SendRequestAsync(HttpMethod.Post, endpoint, token, json);
    }

    public async Task<SellDto> GetSellPricesAsync(ISBN13 isbn13, bool allVendors)
    {
        // With allVendors true the query becomes "?view=grid&vendors=all"; otherwise it is just
        // "?view=grid".
        var allVendorsQuery = allVendors ? "&vendors=all" : "";

        return await GetAsync<SellDto>(
            $"/prices/sell/{isbn13.Value}?view=grid{allVendorsQuery}",
            _dataMapperProvider.GetMapper(),
            null
        );
    }

    public async Task<BuyDto> GetBuyPricesAsync(ISBN13 isbn13)
    {
        // The endpoint is already an absolute URL, so CompleteUrl returns it unchanged and
        // DataReceived reports the full URL rather than a relative path.
        return await GetAsync<BuyDto>(
            $"{BaseApiLink}/prices/buy/{isbn13.Value}?vendors=all",
            _dataMapperProvider.GetMapper(),
            null
        );
    }

    public async Task<UserApiDto> SignUpAsync(string email, string password)
    {
        // A null email is sent as an empty string, while the password is sent as given.
        var payload = new Dictionary<string, object>()
        {
            ["email"] = email ?? "",
            ["password"] = password,
        };

        return await PostAsync<UserApiDto>("/users", _dataMapperProvider.GetLoginDataMapper(), payload);
    }

    private async Task<TData> GetAsync<TData>(string endpoint, IDataMapper mapper, BraleniaApiToken? token)
    {
        return await SendRequestAsync<TData>(HttpMethod.Get, endpoint, mapper, token);
    }

    private async Task<TData> PostAsync<TData>(string endpoint, IDataMapper mapper, Dictionary<string, object> payload)
    {
        return await SendRequestAsync<TData>(HttpMethod.Post, endpoint, mapper, null, payload);
    }

    public async Task<TokenApiDto> LogInAsync(string email, string password)
    {
        var payload = new Dictionary<string, object>()
        {
            ["username"] = email,
            ["password"] = password,
        };

        // Without a leading slash "auth" still resolves to BaseApiLink + "/auth", the same path
        // GetUserAsync reads with GET and a token.
        return await PostAsync<TokenApiDto>("auth", _dataMapperProvider.GetLoginDataMapper(), payload);
    }

    public async Task<TokenApiDto> LogInWithGoogleAsync(string token)
    {
        var payload = new Dictionary<string, object>()
        {
            ["token"] = token,
        };

        return await PostAsync<TokenApiDto>("oauth/mobile/google", _dataMapperProvider.GetLoginDataMapper(), payload);
    }

    public async Task<TokenApiDto> LogInWithAppleAsync(string userId, string token, string familyName, string givenName)
    {
        var payload = new Dictionary<string, object>()
        {
            ["userId"] = userId,
            ["token"] = token,
            ["familyName"] = familyName,
            ["givenName"] = givenName,
        };

        return await PostAsync<TokenApiDto>("oauth/mobile/apple", _dataMapperProvider.GetLoginDataMapper(), payload);
    }

    public async Task ResetPasswordAsync(string email)
    {
        var payload = new Dictionary<string, object>()
        {
            ["email"] = email,
        };

        // Uses the tokenless two-argument PostAsync and discards the body; an error status still
        // throws BraleNiaApiException.
        await PostAsync("reset_password", payload);
    }

    public async Task<UserApiDto> GetUserAsync(BraleniaApiToken token)
    {
        return await GetAsync<UserApiDto>("auth", _dataMapperProvider.GetLoginDataMapper(), token);
    }

    internal async Task DeleteUserAsync(string email, BraleniaApiToken token)
    {
        // The e-mail is escaped as one path segment, so characters such as '/' or '?' stay in it.
        await SendRequestAsync(HttpMethod.Delete, $"users/{Uri.EscapeDataString(email)}", token, null);
    }

    public async Task WatchlistAdd(ISBN13 isbn13, BraleniaApiToken token)
    {
        await PostAsync("watches", new Dictionary<string, object>()
        {
            ["isbn13"] = isbn13.Value,
        }, token);
    }

    public async Task<WatchlistListApiDto> WatchlistGetAllFull(int page, BraleniaApiToken token)
    {
        // The page number is formatted straight into the query, with sort order and type fixed to
        // dateAdded and sell.
        return await GetAsync<WatchlistListApiDto>($"watches?type=sell&sellSort=dateAdded&page={page}", _dataMapperProvider.GetLoginDataMapper(), token);
    }

    public async Task WatchlistRemoveById(string id, BraleniaApiToken token)
    {
        // The id is placed in the path as given, and the response body is ignored.
        await SendRequestAsync(HttpMethod.Delete, $"watches/{id}", token, null);
    }
}
