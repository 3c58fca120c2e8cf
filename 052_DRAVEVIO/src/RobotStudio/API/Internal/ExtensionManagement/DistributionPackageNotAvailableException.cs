/*
 * Exception that carries the identifier of a product distribution package that is not available
 * and, when the second constructor is used, the requested version, which otherwise stays null.
 */
using System;
namespace RobotStudio.API.Internal.ExtensionManagement
{

  public class DistributionPackageNotAvailableException : Exception
  {
    public string ProductDistributionVersion { get; private set; }
    public string ProductDistributionId { get; private set; }

    public DistributionPackageNotAvailableException(string productDistributionId)
    {
      ProductDistributionId = productDistributionId;
    }

    public DistributionPackageNotAvailableException(string productDistributionId, string version)
      : this(productDistributionId)
    {
      ProductDistributionVersion = version;
    }
  }
}
