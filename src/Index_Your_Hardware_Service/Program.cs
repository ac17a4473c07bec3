using System.ServiceProcess;

namespace Index_Your_Hardware_Service
{
  static class Program
  {
    /// <summary>
    /// Punto de entrada: ejecuta el servicio de Windows
    /// </summary>
    static void Main()
    {
      ServiceBase.Run(new ServicioInventario());
    }
  }
}
