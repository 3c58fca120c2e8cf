namespace RvControlCmd.RemoteAPI {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RobViewData", Namespace="http://schemas.datacontract.org/2004/07/DRAVEVIO.Robotics.Paint.RobView.WebSer" +
        "vices")]
    [System.SerializableAttribute()]
    public class RobViewData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActivationDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BrushDeviceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BrushFileToOpenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MachineToSelectField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OperationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PluginToStartField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RemoteUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SaveLocalCopyToField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Point WindowLocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Size WindowSizeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ActivationData {
            get {
                return this.ActivationDataField;
            }
            set {
                if ((object.ReferenceEquals(this.ActivationDataField, value) != true)) {
                    this.ActivationDataField = value;
                    this.RaisePropertyChanged("ActivationData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BrushDevice {
            get {
                return this.BrushDeviceField;
            }
            set {
                if ((object.ReferenceEquals(this.BrushDeviceField, value) != true)) {
                    this.BrushDeviceField = value;
                    this.RaisePropertyChanged("BrushDevice");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BrushFileToOpen {
            get {
                return this.BrushFileToOpenField;
            }
            set {
                if ((object.ReferenceEquals(this.BrushFileToOpenField, value) != true)) {
                    this.BrushFileToOpenField = value;
                    this.RaisePropertyChanged("BrushFileToOpen");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineToSelect {
            get {
                return this.MachineToSelectField;
            }
            set {
                if ((object.ReferenceEquals(this.MachineToSelectField, value) != true)) {
                    this.MachineToSelectField = value;
                    this.RaisePropertyChanged("MachineToSelect");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Operation {
            get {
                return this.OperationField;
            }
            set {
                if ((this.OperationField.Equals(value) != true)) {
                    this.OperationField = value;
                    this.RaisePropertyChanged("Operation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password {
            get {
                return this.PasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.PasswordField, value) != true)) {
                    this.PasswordField = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PluginToStart {
            get {
                return this.PluginToStartField;
            }
            set {
                if ((object.ReferenceEquals(this.PluginToStartField, value) != true)) {
                    this.PluginToStartField = value;
                    this.RaisePropertyChanged("PluginToStart");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RemoteUser {
            get {
                return this.RemoteUserField;
            }
            set {
                if ((object.ReferenceEquals(this.RemoteUserField, value) != true)) {
                    this.RemoteUserField = value;
                    this.RaisePropertyChanged("RemoteUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SaveLocalCopyTo {
            get {
                return this.SaveLocalCopyToField;
            }
            set {
                if ((object.ReferenceEquals(this.SaveLocalCopyToField, value) != true)) {
                    this.SaveLocalCopyToField = value;
                    this.RaisePropertyChanged("SaveLocalCopyTo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string User {
            get {
                return this.UserField;
            }
            set {
                if ((object.ReferenceEquals(this.UserField, value) != true)) {
                    this.UserField = value;
                    this.RaisePropertyChanged("User");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Point WindowLocation {
            get {
                return this.WindowLocationField;
            }
            set {
                if ((this.WindowLocationField.Equals(value) != true)) {
                    this.WindowLocationField = value;
                    this.RaisePropertyChanged("WindowLocation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Size WindowSize {
            get {
                return this.WindowSizeField;
            }
            set {
                if ((this.WindowSizeField.Equals(value) != true)) {
                    this.WindowSizeField = value;
                    this.RaisePropertyChanged("WindowSize");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemoteAPI.IControlService")]
    public interface IControlService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IControlService/SendOperation", ReplyAction="http://tempuri.org/IControlService/SendOperationResponse")]
        CmdControlServiceResult SendOperation(RobViewData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IControlService/ReadyForCommand", ReplyAction="http://tempuri.org/IControlService/ReadyForCommandResponse")]
        bool ReadyForCommand();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Point", Namespace="http://schemas.datacontract.org/2004/07/System.Drawing")]
    [System.SerializableAttribute()]
    public partial struct Point : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int xField;
        
        private int yField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int x {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Size", Namespace="http://schemas.datacontract.org/2004/07/System.Drawing")]
    [System.SerializableAttribute()]
    public partial struct Size : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int heightField;
        
        private int widthField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CmdControlServiceResult", Namespace="http://schemas.datacontract.org/2004/07/DRAVEVIO.Robotics.Paint.RobView.WebSer" +
        "vices")]
    [System.SerializableAttribute()]
    public partial class CmdControlServiceResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResultField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Result {
            get {
                return this.ResultField;
            }
            set {
                this.ResultField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ControlServiceClient : System.ServiceModel.ClientBase<IControlService>, IControlService {
        
        public ControlServiceClient() {
        }
        
        public ControlServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ControlServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public CmdControlServiceResult SendOperation(RobViewData data) {
            return base.Channel.SendOperation(data);
        }
        
        public bool ReadyForCommand() {
            return base.Channel.ReadyForCommand();
        }
    }
}
