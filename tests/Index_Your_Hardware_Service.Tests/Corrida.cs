/*
 * Runs the built service once as a child mono-service process, optionally alongside the receiver
 * executable, with its own temporary WMI repository, Mono registry folder and event log. The
 * constructor does all the work: it writes the inputs, starts the processes, polls the event log
 * for the end of the inventory, then kills both processes. It leaves the event log text in Eventos
 * and the receiver's output in Recibido for the tests to check, and Reporte names the file the
 * receiver is expected to write.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Todas las corridas usan el puerto del receptor que nombra App.config
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Index_Your_Hardware_Service.Tests
{
  /// <summary>
  /// Una corrida del servicio compilado bajo mono-service, como lo inicia el README, con el
  /// repositorio WMI y el registro de abajo; con o sin el receptor de stubs/WS_ExplorerData
  /// </summary>
  public class Corrida
  {
    /// <summary>
    /// {0} takes the content of Win32_OperatingSystem, so a run can use a repository with or
    /// without an install date. Doubled quotes stand for single quotes in the verbatim string. The
    /// rows include a duplicate printer, a non-local drive, a member of another group and a
    /// logged-on row with no session.
    /// </summary>
    public const string Repositorio = @"<WMI>
  <Win32_BIOS><SerialNumber>SN-42</SerialNumber></Win32_BIOS>
  <Win32_OperatingSystem>{0}</Win32_OperatingSystem>
  <Win32_LogicalDisk><DeviceID>C:</DeviceID><DriveType>3</DriveType><Size>511101108224</Size><FreeSpace>1073741823</FreeSpace></Win32_LogicalDisk>
  <Win32_LogicalDisk><DeviceID>E:</DeviceID><DriveType>5</DriveType></Win32_LogicalDisk>
  <WmiMonitorID><UserFriendlyName><UInt16>72</UInt16><UInt16>80</UInt16><UInt16>0</UInt16></UserFriendlyName></WmiMonitorID>
  <Win32_Printer><Name>Zeta</Name><PortName>USB001</PortName></Win32_Printer>
  <Win32_Printer><Name>Alfa</Name></Win32_Printer>
  <Win32_Printer><Name>Zeta</Name><PortName>USB002</PortName></Win32_Printer>
  <Win32_Group><Name>Administradores</Name><SID>S-1-5-32-544</SID></Win32_Group>
  <Win32_GroupUser><GroupComponent>\\PC\root\cimv2:Win32_Group.Domain=""PC"",Name=""Administradores""</GroupComponent><PartComponent>\\PC\root\cimv2:Win32_UserAccount.Domain=""PC"",Name=""ana""</PartComponent></Win32_GroupUser>
  <Win32_GroupUser><GroupComponent>\\PC\root\cimv2:Win32_Group.Domain=""PC"",Name=""Usuarios""</GroupComponent><PartComponent>\\PC\root\cimv2:Win32_UserAccount.Domain=""PC"",Name=""luis""</PartComponent></Win32_GroupUser>
  <Win32_LogonSession><LogonId>7</LogonId><LogonType>10</LogonType></Win32_LogonSession>
  <Win32_LoggedOnUser><Antecedent>\\.\root\cimv2:Win32_Account.Domain=""CORP"",Name=""ana""</Antecedent><Dependent>\\.\root\cimv2:Win32_LogonSession.LogonId=""7""</Dependent></Win32_LoggedOnUser>
  <Win32_LoggedOnUser><Antecedent>\\.\root\cimv2:Win32_Account.Domain=""CORP"",Name=""ex""</Antecedent><Dependent>\\.\root\cimv2:Win32_LogonSession.LogonId=""8""</Dependent></Win32_LoggedOnUser>
</WMI>";
    /// <summary>
    /// The default {0}: a DMTF install date with a zero UTC offset.
    /// </summary>
    public const string FechaInstalacion = "<InstallDate>20220110120000.000000+000</InstallDate>";

    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly string Equipo = Environment.MachineName.ToUpper();
    /// <summary>
    /// A GUID in the folder name gives each run its own files.
    /// </summary>
    public readonly string Carpeta = Path.Combine(Path.GetTempPath(), "iyhs-" + Guid.NewGuid());
    /// <summary>
    /// Both stay empty unless the constructor fills them; readonly fields may still be assigned
    /// there.
    /// </summary>
    public readonly string Eventos = "";
    public readonly string Recibido = "";

    public string Reporte
    {
      // Expects the report under Carpeta/rx, named after the upper-cased machine name.
      get { return Path.Combine(Carpeta, "rx", Equipo + ".xml"); }
    }

    public static string EscribirRepositorio(string carpeta, string osInstallDate)
    {
      Directory.CreateDirectory(carpeta);
      string archivo = Path.Combine(carpeta, "wmi.xml");
      File.WriteAllText(archivo, string.Format(Repositorio, osInstallDate));
      return archivo;
    }

    public Corrida(bool conReceptor, string osInstallDate = FechaInstalacion)
    {
      // Registry: one program in the 64-bit Uninstall key and one under wow6432node, each with
      // only a DisplayName, so both pass LeerSoftware's filter.
      string wmi = EscribirRepositorio(Carpeta, osInstallDate);
      // El registro de Mono: un values.xml por clave, con los nombres en minúsculas
      Programa("", "{alfa}", "Alfa");
      Programa("wow6432node/", "beta", "Beta");

      Process receptor = null;
      if (conReceptor)
      {
        receptor = Process.Start(Inicio("mono", "WS_ExplorerData.exe " + Path.Combine(Carpeta, "rx")));
        // ReadLine blocks until the receiver prints its first line, which comes after its host
        // opens, so the service is not started before the endpoint listens.
        receptor.StandardOutput.ReadLine(); // "Listening at ..."
      }
      // The -l lock file sits in the run folder, so separate runs do not share a lock.
      ProcessStartInfo inicio = Inicio("mono-service", "--debug -l:" + Path.Combine(Carpeta, "lock") + " Index_Your_Hardware_Service.exe");
      inicio.EnvironmentVariables["WMI_REPOSITORY"] = wmi;
      inicio.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Carpeta, "registry");
      inicio.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Carpeta, "eventlog");
      Process servicio = Process.Start(inicio);

      // Polls at most 600 times at 100 ms, about 60 s, and re-reads every event log file each
      // time. It stops as soon as either the success or the error text appears.
      for (int i = 0; i < 600 && !Eventos.Contains("End OK") && !Eventos.Contains("ExecGenXml(): Error"); i++)
      {
        Thread.Sleep(100);
        if (Directory.Exists(Path.Combine(Carpeta, "eventlog")))
          Eventos = string.Join("\n", Directory.GetFiles(Path.Combine(Carpeta, "eventlog"), "*", SearchOption.AllDirectories).Select(File.ReadAllText));
      }
      // The service is killed whether or not a marker appeared, so a timeout still ends both
      // processes.
      servicio.Kill();
      if (receptor != null)
      {
        receptor.Kill();
        // Kills first, then reads the rest of the receiver's output beyond the line consumed at
        // start.
        Recibido = receptor.StandardOutput.ReadToEnd();
      }
    }

    private void Programa(string vista, string id, string nombre)
    {
      string clave = Path.Combine(Carpeta, "registry/LocalMachine/software/" + vista + "microsoft/windows/currentversion/uninstall", id);
      Directory.CreateDirectory(clave);
      File.WriteAllText(Path.Combine(clave, "values.xml"), "<values><value name=\"DisplayName\" type=\"string\">" + nombre + "</value></values>");
    }

    private static ProcessStartInfo Inicio(string programa, string argumentos)
    {
      // UseShellExecute must be false for RedirectStandardOutput. Both programs start in the test
      // output folder, where the built executables are expected.
      return new ProcessStartInfo(programa, argumentos) { WorkingDirectory = Bin, UseShellExecute = false, RedirectStandardOutput = true };
    }
  }
}
