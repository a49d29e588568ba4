/*
 * Deployment stages that select hosts, logon restrictions and title tags.
 */
namespace PriteLix.Engagement.Common
{
    public enum Environment
    {
        Development,
        Test,
        Production,
    }
}
