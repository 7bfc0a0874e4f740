/*
 * Builds the RestSharp client shared by derived clients. It sets the base URL, a 60-second
 * timeout, at most two redirects, Newtonsoft JSON, no exceptions on deserialization errors, and
 * the bearer-token authenticator. It also supplies the cache the clients use.
 */
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net;

namespace Clients.Ixtano.Base
{
    public abstract class BaseClient
    {
        public RestClient RestClient { get; set; }
        public IAppCache AppCache { get; }
        public ILogger Logger { get; }

        protected BaseClient(string token, string url, ILogger logger = null, IAppCache appCache = null)
        {
            Logger = logger;
            // This is a static setting, so it affects the whole process and not just this client.
            ServicePointManager.UseNagleAlgorithm = false;
            var options = new RestClientOptions
            {
                BaseUrl = new Uri(url),
                MaxTimeout = (int)TimeSpan.FromSeconds(60).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            };
            RestClient = new RestClient(options)
            {
                Authenticator = new Authenticator(token, Logger)
            };

            RestClient.UseNewtonsoftJson();
            // Without an injected cache, each client instance gets its own CachingService, so
            // nothing is shared between instances.
            AppCache = appCache ?? new CachingService();
        }
    }
}
