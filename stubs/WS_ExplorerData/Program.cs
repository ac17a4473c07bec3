// STAND-IN for the inventory web service, which can't be had here. It hosts the project's own
// contract IWS_ExplorerData over basicHttpBinding at the address that App.config names, decrypts
// what arrives with the client's key, writes each report to <folder>/<COMPUTER>.xml and prints
// one line for it. Usage: mono WS_ExplorerData.exe <folder>. It runs until it is stopped.
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Index_Your_Hardware_Service.WSC_Explorer;

namespace WS_ExplorerData
{
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class Receptor : IWS_ExplorerData
  {
    // The key that Cliente.ExecGenXml encrypts with
    private const string Llave = "REPLACE_WITH_32_CHAR_AES_KEY____";
    private readonly string carpeta;

    public Receptor(string carpeta)
    {
      this.carpeta = carpeta;
    }

    public void IngresaXML(string company, string computer, string cliVer, string isEncrypted, string XMLInfo)
    {
      if (isEncrypted == "YES")
      {
        company = Descifrar(company);
        computer = Descifrar(computer);
        cliVer = Descifrar(cliVer);
        XMLInfo = Descifrar(XMLInfo);
      }
      File.WriteAllText(Path.Combine(carpeta, computer + ".xml"), XMLInfo);
      Console.WriteLine("Company: {0}; Computer: {1}; Version: {2}", company, computer, cliVer);
    }

    public Task IngresaXMLAsync(string company, string computer, string cliVer, string isEncrypted, string XMLInfo)
    {
      return Task.Run(() => IngresaXML(company, computer, cliVer, isEncrypted, XMLInfo));
    }

    // AES-256, CBC, PKCS7, IV en ceros, texto en Base64
    private static string Descifrar(string cifrado)
    {
      using (Aes aes = Aes.Create())
      {
        aes.Key = Encoding.UTF8.GetBytes(Llave);
        aes.IV = new byte[16];
        using (ICryptoTransform descifrador = aes.CreateDecryptor())
        {
          byte[] datos = Convert.FromBase64String(cifrado);
          return Encoding.UTF8.GetString(descifrador.TransformFinalBlock(datos, 0, datos.Length));
        }
      }
    }

    static void Main(string[] args)
    {
      Directory.CreateDirectory(args[0]);
      BasicHttpBinding binding = new BasicHttpBinding();
      // Un informe completo supera los 64 KB por defecto
      binding.MaxReceivedMessageSize = int.MaxValue;
      binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
      using (ServiceHost host = new ServiceHost(new Receptor(args[0])))
      {
        host.AddServiceEndpoint(typeof(IWS_ExplorerData), binding, "http://localhost:8733/WS_ExplorerData.svc");
        host.Open();
        Console.WriteLine("Listening at http://localhost:8733/WS_ExplorerData.svc");
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
