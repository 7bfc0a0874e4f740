/*
 * Extension methods that run RestSharp requests with timing, structured Serilog logging, optional
 * retries and optional caching. The two Execute overloads time the call and turn any thrown
 * exception into an error response. They then pass the result to ExecuteToLog. The SafeExecute
 * overloads wrap those Execute calls in a Polly wait-and-retry policy, so every attempt is logged.
 * CachedExecute keeps a call's result in the IAppCache it is given and evicts results that were
 * unsuccessful. The cache passed in is the only state that lasts between calls.
 */
#nullable enable
using System;
using System.Diagnostics;
using Polly;
using RestSharp;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LazyCache;

namespace Clients.Ixtano.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Builds a loggable picture of the request and response and writes one entry. The entry is
        /// Error when there is no response or the response failed, and Information otherwise.
        /// Anything thrown while building or writing the entry is caught and logged, so logging
        /// does not affect what the caller receives.
        /// </summary>
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse? response, ILogger? logger,
            Stopwatch? stopwatch)
        {
            try
            {
                var urlSegment = request.Resource;

                // GetOrPost parameters become a name-to-value dictionary. ToDictionary throws on
                // duplicate names; the catch below then logs that exception in place of the
                // request details.
                var queryStringParameters = request.Parameters?
                    .Where(i => i.Type == ParameterType.GetOrPost)
                    .ToDictionary(item => item.Name, item => item.Value);

                // Headers are logged without Authorization, compared case-insensitively, so its
                // value stays out of the log.
                var headers = request.Parameters?
                    .Where(i => i.Type == ParameterType.HttpHeader && !string.Equals(i.Name, "Authorization", StringComparison.OrdinalIgnoreCase))
                    .ToDictionary(item => item.Name, item => item.Value);

                // Only the value of the first request-body parameter is kept. With none,
                // FirstOrDefault yields a default pair and requestBody is null.
                var requestBody = request.Parameters?
                    .Where(i => i.Type == ParameterType.RequestBody)
                    .ToDictionary(item => item.Name, item => item.Value)
                    .FirstOrDefault().Value;

                var requestDetails = new
                {
                    urlSegment, queryStringParameters, headers, requestBody
                };

                var requestResults = new
                {
                    stopwatch.Elapsed,
                    response?.StatusCode,
                    response?.Content,
                    response?.ErrorMessage,
                    response?.ResponseUri
                };

                // Without a response there is no status or content to report, so only the method
                // and path are logged.
                if (response == null)
                {
                    logger?.Error("{Method} {AbsolutePath} failed.", request.Method, client.BuildUri(request).AbsolutePath);
                    return;
                }

                // Failure covers both a captured exception and a non-successful status, for
                // example a 404 that carries no exception.
                if (response.ErrorException != null || !response.IsSuccessful)
                {
                    // The type must match exactly: a TaskCanceledException is reported as a
                    // timeout without request and response details. Derived exception types take
                    // the detailed branch.
                    if (response.ErrorException?.GetType() == typeof(TaskCanceledException))
                        logger?.Error("{Method} {AbsolutePath} failed: Response timed out.", request.Method,
                            client.BuildUri(request).AbsolutePath);
                    else
                        logger?.Error(response.ErrorException, "{Method} {AbsolutePath} failed.\n{@Request}\n{@Response}",
                            request.Method, client.BuildUri(request).AbsolutePath, requestDetails, requestResults);
                    return;
                }

                logger?.Information(response.ErrorException, "{Method} {AbsolutePath}\n{@Request}\n{@Response}", request.Method,
                    client.BuildUri(request).AbsolutePath, requestDetails, requestResults);
            }
            catch (Exception e)
            {
                // Errors raised while logging end here and are not rethrown.
                logger?.Error(e, e.Message);
            }
        }
        
        /// <summary>
        /// Executes the request, turns exceptions into an error response and logs the result.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger? logger)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Timing starts after the argument checks, so an ArgumentNullException produces no log
            // entry.
            var stopwatch = Stopwatch.StartNew();
            RestResponse<T>? response = null;
            try
            {
                // Assigning inside the return lets the finally block see the response it logs.
                return response = client.Execute<T>(request);
            }
            catch (Exception e)
            {
                // Any exception becomes an error response, so callers inspect ErrorException
                // instead of catching. StatusCode stays default, which SafeExecute treats as
                // retryable.
                return response = new RestResponse<T> {ErrorException = e, ErrorMessage = e.Message};
            }
            finally
            {
                stopwatch.Stop();
                // Runs on both the success and exception paths. It runs after the stopwatch stops,
                // so Elapsed does not include logging time.
                ExecuteToLog(client, request, response, logger, stopwatch);
            }
        }

        /// <summary>
        /// Executes the request, turns exceptions into an error response and logs the result.
        /// </summary>
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger? logger)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Same flow as the generic overload: checks, timing, exception-to-response conversion,
            // then logging in finally.
            RestResponse? response = null;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                return response = client.Execute(request);
            }
            catch (Exception e)
            {
                // The exception is wrapped in a plain RestResponse with default StatusCode, which
                // the non-generic SafeExecute retries.
                return response = new RestResponse {ErrorException = e, ErrorMessage = e.Message};
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, response, logger, stopwatch);
            }
        }

        /// <summary>
        /// Executes a RestRequest using the specified RestClient, with support for retries.
        /// </summary>
        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger? logger,
            int retryCount = 5, int sleepSeconds = 1) where T : class
        {
            // request is not checked here. Execute<T> throws ArgumentNullException for it, and
            // because that is not a handled result it escapes the policy.
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // Retries while StatusCode is default (no HTTP status received, as with responses
            // built from exceptions) or an exception was captured. A response with a status and no
            // exception returns at once. The wait is fixed at sleepSeconds; with the defaults 5
            // and 1 there are up to six calls, one second apart. When the retries run out, Polly
            // returns the last response instead of throwing.
            return Policy
                .HandleResult<RestResponse<T>>(item => item.StatusCode == default || item.ErrorException != null)
                .WaitAndRetry(retryCount, item => TimeSpan.FromSeconds(sleepSeconds), (restResponse, timeSpan, retryNumber, context) =>
                {
                    // Runs before each wait, in addition to the entry Execute<T> already wrote for
                    // the failed attempt.
                    logger?.Information(
                        "Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} " +
                        "before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                        restResponse.Result.StatusCode, timeSpan, retryNumber,
                        restResponse.Result.ResponseUri, restResponse.Result.Content);
                })
                .Execute(() => Execute<T>(client, request, logger));
        }

        /// <summary>
        /// Executes a REST request using the specified client and request, with a retry policy for handling transient errors.
        /// </summary>
        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger? logger,
            int retryCount = 5, int sleepSeconds = 1)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // Unlike the generic overload, only a default StatusCode triggers a retry. A response
            // that has a status plus a captured exception is returned as is.
            return Policy
                .HandleResult<RestResponse>(item => item.StatusCode == default)
                .WaitAndRetry(retryCount, item => TimeSpan.FromSeconds(sleepSeconds), (restResponse, timeSpan, retryNumber, context) =>
                {
                    logger?.Information(
                        "Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} " +
                        "before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                        restResponse.Result.StatusCode, timeSpan, retryNumber,
                        restResponse.Result.ResponseUri, restResponse.Result.Content);
                })
                .Execute(() => Execute(client, request, logger));
        }

        /// <summary>
        /// Executes a REST request, caching the response under the given or a computed key.
        /// </summary>
        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger? logger, IAppCache appCache,
            TimeSpan? expires = null, string? cacheKey = null) where T : class
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // Without an explicit key, the key is the resource plus the sum of the parameter
            // values' hash codes, widened to long before adding. For example, resource "menu" with
            // values hashing to 3 and 5 gives "menu-8". Parameter names and order do not change
            // the key, and null values add 0.
            cacheKey = cacheKey ?? $"{request.Resource}-{request.Parameters?.Sum(item => (long)(item.Value?.GetHashCode() ?? 0))}";
            
            // result is set only when the cache factory runs. Below, this tells a fresh call apart
            // from a cache hit.
            RestResponse<T>? result = null;
            RestResponse<T>? response;
            // With no expires, the cache's default entry policy applies. Otherwise the entry
            // expires at an absolute time, expires from now.
            if (!expires.HasValue)
                response = appCache.GetOrAdd(cacheKey, () =>
                {
                    // Without a logger, the two-argument Execute<T> overload is used. With one,
                    // the logging Execute<T> in this class is used.
                    return result = logger == null 
                        ? client.Execute<T>(request) 
                        : client.Execute<T>(request, logger);
                });
            else
                response = appCache.GetOrAdd(
                    cacheKey,
                    () =>
                    {
                        return result = logger == null 
                            ? client.Execute<T>(request) 
                            : client.Execute<T>(request, logger);
                    },
                    DateTimeOffset.Now.AddSeconds(expires.Value.TotalSeconds));
            
            // A fresh unsuccessful response is still returned this once, but it is evicted so the
            // next call with this key executes the request again.
            if (result?.IsSuccessful == false)
                appCache.Remove(cacheKey);

            // A null result means the factory did not run, so the response came from the cache;
            // the cache hit is logged before returning it.
            if (result == null)
            {
                logger?.Information("Данные по запросу к {Resource} были взяты из кэша.", request.Resource);
                return response;
            }
            
            return result;
        }
    }
}
