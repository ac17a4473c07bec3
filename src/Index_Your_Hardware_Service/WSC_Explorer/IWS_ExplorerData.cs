namespace Index_Your_Hardware_Service.WSC_Explorer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WSC_Explorer.IWS_ExplorerData")]
    public interface IWS_ExplorerData {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWS_ExplorerData/IngresaXML", ReplyAction="http://tempuri.org/IWS_ExplorerData/IngresaXMLResponse")]
        void IngresaXML(string company, string computer, string cliVer, string isEncrypted, string XMLInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWS_ExplorerData/IngresaXML", ReplyAction="http://tempuri.org/IWS_ExplorerData/IngresaXMLResponse")]
        System.Threading.Tasks.Task IngresaXMLAsync(string company, string computer, string cliVer, string isEncrypted, string XMLInfo);
    }
}
