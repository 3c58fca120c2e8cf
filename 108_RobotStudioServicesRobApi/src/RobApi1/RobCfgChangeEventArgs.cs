/*
 * Value struct naming a changed configuration item by domain, type, instance and attribute; each
 * field defaults to null.
 */
namespace RobotStudio.Services.RobApi.RobApi1
{
    public struct RobCfgChangeEventArgs
    {
        public string Domain;
        public string Type;
        public string Instance;
        public string Attribute;
    }
}
