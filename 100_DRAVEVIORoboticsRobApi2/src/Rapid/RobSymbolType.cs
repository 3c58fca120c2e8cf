using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum RobSymbolType
    {
        /// <summary>
        /// NoSymbol (0) is what a default-initialized value holds. The other values are declaration
        /// kinds.
        /// </summary>
        NoSymbol = 0,
        Constant = 1,
        Variable = 2,
        Persistent = 3
    }
}
