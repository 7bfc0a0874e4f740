/*
 * Adds a fixed bearer token to each outgoing RestSharp request as the Authorization header. It
 * finishes synchronously and does nothing when the client or request is null.
 */
using RestSharp;
using RestSharp.Authenticators;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Clients.Ixtano.Base
{
    public class Authenticator : IAuthenticator
    {
        private readonly string _token;
        private readonly ILogger _logger;

        public Authenticator(string token, ILogger logger)
        {
            _token = token;
            _logger = logger;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            if (client is null)
                return new ValueTask();
            if (request is null)
                return new ValueTask();
            try
            {
                request.AddHeader("Authorization", $"Bearer {_token}");
                return new ValueTask();
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Ошибка авторизации: {ErrorMessage}", e.Message);
                return new ValueTask();
            }
        }
    }
}
