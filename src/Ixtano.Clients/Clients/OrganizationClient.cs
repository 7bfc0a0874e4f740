/*
 * Fetches organizations from the organization service and turns each one into an OrganizationDto.
 * The request passes a one-day lifetime and a cache key built from the URL, the terminal ID and
 * the token. Any failure is logged as a warning and gives an empty sequence. The
 * single-organization lookups fetch the full list and search it.
 */
using Clients.Ixtano.Base;
using Clients.Ixtano.Extensions;
using Clients.Ixtano.Interfaces;
using Clients.Ixtano.Models;
using LazyCache;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Clients.Ixtano.Clients
{
    public class OrganizationClient : BaseClient, IOrganizationClient
    {
        private readonly string _terminalId;
        private readonly string _organizationUrl;
        private readonly string _organizationToken;

        public OrganizationClient(IIxtanoConfig ixtanoConfig, ILogger logger, IAppCache appCache = null)
        : base(ixtanoConfig.OrganizationToken, ixtanoConfig.OrganizationUrl, logger, appCache)
        {
            _terminalId = ixtanoConfig.TerminalId;
            _organizationUrl = ixtanoConfig.OrganizationUrl;
            _organizationToken = ixtanoConfig.OrganizationToken;
        }

        public IEnumerable<OrganizationDto> GetOrganizations()
        {
            try
            {
                var requestOrganization = new RestRequest("/api/v1/organizations")
                {
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                };
                var organizationData = RestClient.CachedExecute<OrganizationData>(
                    requestOrganization,
                    Logger,
                    AppCache,
                    TimeSpan.FromDays(1),
                    $"{_organizationUrl}-{_terminalId}-{_organizationToken}");

                var data = organizationData?.Data;
                if (data is null)
                    throw new HttpRequestException(organizationData.Content);

                // A response that reports Success false returns empty without logging.
                if (!data.Success)
                    return Enumerable.Empty<OrganizationDto>();
                if (organizationData.IsSuccessful)
                {
                    // The HashSet removes entries that OrganizationDto's equality treats as
                    // duplicates.
                    return new HashSet<OrganizationDto>(data.Organizations.Select(item => new OrganizationDto(item)));
                }
                throw new HttpRequestException(organizationData.Content);
            }
            catch (Exception e)
            {
                Logger.Warning("При попытке получить данные организации из службы Сентория, произошел сбой: {ErrorMessage}", e.Message);
                return Enumerable.Empty<OrganizationDto>();
            }
        }

        public OrganizationDto GetOrganization(string organizationId)
        {
            // Ids are compared as text after ToString, so organizationId must match that exact
            // format and letter case. A non-match gives null.
            return GetOrganizations().FirstOrDefault(item => item.Id.ToString() == organizationId);
        }

        public OrganizationDto GetOrganization()
        {
            // The configured terminal ID is used as the organization ID to look up.
            return GetOrganization(_terminalId);
        }
    }
}
