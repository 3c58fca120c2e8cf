namespace DRAVEVIO.Robotics.Paint.RobView.WebServices.ReplicatorLog {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// SOAP client of the replicator-log web service (URL in Properties.Settings).
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReplicatorLogSoap", Namespace="http://tempuri.org/")]
    public partial class ReplicatorLog : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public ReplicatorLog() {
            this.Url = global::DRAVEVIO.Robotics.Paint.RobView.WebServices.Properties.Settings.Default.DRAVEVIO_Robotics_Paint_RobView_WebServices_ReplicatorLog_ReplicatorLog;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LogReplicatorAction", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void LogReplicatorAction(string host, System.DateTime updated, string fileChangeAction, string path, string fileName, System.DateTime modified, long fileSize) {
            this.Invoke("LogReplicatorAction", new object[] {
                        host,
                        updated,
                        fileChangeAction,
                        path,
                        fileName,
                        modified,
                        fileSize});
        }
    }
}
