namespace Index_Your_Hardware_Service.WSC_Explorer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WS_ExplorerDataClient : System.ServiceModel.ClientBase<Index_Your_Hardware_Service.WSC_Explorer.IWS_ExplorerData>, Index_Your_Hardware_Service.WSC_Explorer.IWS_ExplorerData {
        
        public WS_ExplorerDataClient() {
        }
        
        public void IngresaXML(string company, string computer, string cliVer, string isEncrypted, string XMLInfo) {
            base.Channel.IngresaXML(company, computer, cliVer, isEncrypted, XMLInfo);
        }
        
        public System.Threading.Tasks.Task IngresaXMLAsync(string company, string computer, string cliVer, string isEncrypted, string XMLInfo) {
            return base.Channel.IngresaXMLAsync(company, computer, cliVer, isEncrypted, XMLInfo);
        }
    }
}
