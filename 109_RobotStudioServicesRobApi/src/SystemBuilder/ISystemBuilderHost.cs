/*
 * WCF contract through which a system builder asks its host for login details by netscan id,
 * reports errors, and reads or writes section/key options.
 */
using System.ServiceModel;

namespace SystemBuilder
{
    [ServiceContract]
    public interface ISystemBuilderHost
    {
        [OperationContract]
        void GetLoginInfo(uint netscanId, out string userName, out string password, out string alias, out string location, out int uid);

        [OperationContract]
        void LogError(string message, string details);

        [OperationContract]
        string GetOption(string section, string key);

        [OperationContract]
        void SetOption(string section, string key, string value);
    }
}
