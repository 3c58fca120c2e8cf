namespace DRAVEVIO.Robotics.Paint.RobView.WebServices.RobViewComVersion {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// SOAP client of the latest-version web service (URL in Properties.Settings).
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RobViewServiceBinding", Namespace="http://tempuri.org/")]
    public partial class RobViewService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public RobViewService() {
            this.Url = global::DRAVEVIO.Robotics.Paint.RobView.WebServices.Properties.Settings.Default.DRAVEVIO_Robotics_Paint_RobView_WebServices_RobViewComVersion_RobViewService;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetLatestVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLatestVersion() {
            object[] results = this.Invoke("GetLatestVersion", new object[0]);
            return ((string)(results[0]));
        }
    }
}
