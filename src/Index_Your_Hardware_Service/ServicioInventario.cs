using System.ServiceProcess;
using System.Threading;
using ElviLor.Client;

namespace Index_Your_Hardware_Service
{
  /// <summary>
  /// Servicio que al iniciar genera y envía el inventario del equipo una vez
  /// </summary>
  public class ServicioInventario : ServiceBase
  {
    public ServicioInventario()
    {
      ServiceName = "Index_Your_Hardware_Service";
    }

    protected override void OnStart(string[] args)
    {
      // En un hilo aparte, para que el inicio del servicio no espere al inventario
      new Thread(Cliente.ExecGenXml) { IsBackground = true }.Start();
    }
  }
}
