namespace DRAVEVIO.Robotics.Paint.RobView.WebServices.VersionNumber {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// SOAP client of the version-number web service (URL in Properties.Settings).
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VersionSoap", Namespace="http://tempuri.org/")]
    public partial class Version : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public Version() {
            this.Url = global::DRAVEVIO.Robotics.Paint.RobView.WebServices.Properties.Settings.Default.DRAVEVIO_Robotics_Paint_RobView_WebServices_VersionNumber_Version;
        }
    }
}
