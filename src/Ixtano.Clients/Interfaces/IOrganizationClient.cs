/*
 * Organization lookups: all organizations, one organization by ID, or the configured default.
 */
using Clients.Ixtano.Models;
using System.Collections.Generic;

namespace Clients.Ixtano.Interfaces
{
    public interface IOrganizationClient
    {
        OrganizationDto GetOrganization();
        OrganizationDto GetOrganization(string organizationId);
        IEnumerable<OrganizationDto> GetOrganizations();
    }
}
