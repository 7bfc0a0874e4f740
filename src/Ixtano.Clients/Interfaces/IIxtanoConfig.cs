/*
 * Settings the clients read: a terminal ID, plus a base URL and token for each of the two
 * services.
 */
namespace Clients.Ixtano.Interfaces
{
    public interface IIxtanoConfig
    {
        string TerminalId { get; set; }
        string MenuUrl { get; set; }
        string MenuToken { get; set; }
        string OrganizationUrl { get; set; }
        string OrganizationToken { get; set; }
    }
}
