/*
 * Gathers the local machine's inventory from WMI queries, the registry and the network stack, as
 * static getters that keep no state and run their own query on every call. Single values come from
 * Valor, which reads one property of the first instance of a WMI class. List methods walk every
 * instance and copy properties into the ElviLor.Client model types through Convert.ToString, so
 * missing properties become empty strings, then pass the list through Depurar to drop duplicates
 * and sort it. WMI dates go through Fecha and keys inside WMI object paths through Clave, while
 * installed software is read from two registry Uninstall keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using ElviLor.Client;
using OperatingSystem = ElviLor.Client.OperatingSystem;

namespace Index_Your_Hardware_Service.Client
{
  /// <summary>
  /// Obtiene la información del equipo local: WMI, registro de Windows y red
  /// </summary>
  public static class Info
  {
    /// <summary>
    /// Invariant-culture format for full timestamps: BIOS date, last boot, session start and
    /// process creation.
    /// </summary>
    private const string FormatoFecha = "yyyy-MM-dd HH:mm:ss";
    // Fechas de instalación, con barras: Cliente las cambia por guiones
    private const string FormatoDia = "yyyy/MM/dd";
    /// <summary>
    /// Bytes per GB for GetDrives; the product is 1073741824, which still fits in int, so the
    /// constant does not overflow before it widens to ulong.
    /// </summary>
    private const ulong GB = 1024 * 1024 * 1024;

    //############################## Consultas WMI

    private static ManagementObjectCollection Consultar(string clase, string scope = @"root\cimv2")
    {
      // Runs a fresh query on every call; the scope defaults to root\cimv2 and only GetMonitors
      // passes another one.
      return new ManagementObjectSearcher(scope, "SELECT * FROM " + clase).Get();
    }

    // Propiedad de la primera instancia de la clase, o null si WMI no la tiene
    private static string Valor(string clase, string propiedad)
    {
      // Returns on the first instance, so a class with several instances (several Win32_Processor,
      // say) only reports the first. A missing property gives null through ?., and a class with no
      // instances falls through to null.
      foreach (ManagementBaseObject mo in Consultar(clase))
        return mo[propiedad]?.ToString();
      return null;
    }

    // Fecha de WMI (DMTF) con el formato dado, o null
    private static string Fecha(object dmtf, string formato)
    {
      // A missing date stays null here; only LocalUsers turns it into an empty string.
      if (dmtf == null)
        return null;
      // The DMTF text becomes a DateTime in local time. Formatting with InvariantCulture keeps the
      // '/' in FormatoDia a slash rather than the culture's date separator.
      return ManagementDateTimeConverter.ToDateTime(dmtf.ToString()).ToString(formato, CultureInfo.InvariantCulture);
    }

    // Valor de una clave en la ruta de un objeto WMI, p.ej. Name en Win32_Account.Domain="PC",Name="juan"
    private static string Clave(object ruta, string clave)
    {
      // The [.,] before the key stops it from matching the tail of a longer key, such as Name
      // inside a FullName= key. The key goes into the pattern unescaped, so callers pass plain
      // words. With no match Groups[1].Value is an empty string, never null. Example: Domain on
      // Win32_Account.Domain="PC",Name="juan" gives PC.
      return Regex.Match(Convert.ToString(ruta), "[.,]" + clave + "=\"([^\"]*)\"").Groups[1].Value;
    }

    // Quita los duplicados (Equals de la clase) y ordena (CompareTo de la clase)
    private static List<T> Depurar<T>(List<T> items) where T : IEquatable<T>, IComparable<T>
    {
      // Keeps the first occurrence of each item as judged by the element type's Equals; later
      // items that are Equals to it are dropped, whatever else they hold.
      List<T> lista = new List<T>();
      foreach (T item in items)
        if (!lista.Contains(item))
          lista.Add(item);
      // List.Sort is not stable, so items whose CompareTo gives 0 but which are not Equals may
      // come out in any order.
      lista.Sort();
      return lista;
    }

    //############################## Equipo

    public static string GetComputerName()
    {
      // Comes from the environment, not WMI, so it does not depend on Win32_ComputerSystem.
      return Environment.MachineName;
    }

    public static string GetComputerSerialNumber()
    {
      return Valor("Win32_BIOS", "SerialNumber");
    }

    public static string GetComputerManufacturer()
    {
      return Valor("Win32_ComputerSystem", "Manufacturer");
    }

    public static string GetComputerModel()
    {
      return Valor("Win32_ComputerSystem", "Model");
    }

    // Memoria física en MB
    public static ulong GetMemory()
    {
      // TotalPhysicalMemory is in bytes, and integer division truncates, e.g. 8589934592 bytes
      // give 8192 MB. With no WMI value Valor returns null, and Convert.ToUInt64 of a null string
      // is 0.
      return Convert.ToUInt64(Valor("Win32_ComputerSystem", "TotalPhysicalMemory")) / (1024 * 1024);
    }

    public static string GetClockSpeed()
    {
      return Valor("Win32_Processor", "MaxClockSpeed");
    }

    public static string GetSocketCPU()
    {
      return Valor("Win32_Processor", "SocketDesignation");
    }

    public static string GetCPUCores()
    {
      return Valor("Win32_Processor", "NumberOfCores");
    }

    public static string GetCPUCoresLogicos()
    {
      return Valor("Win32_Processor", "NumberOfLogicalProcessors");
    }

    public static string GetCPUType()
    {
      return Valor("Win32_Processor", "Name");
    }

    public static string GetCurrentLoggedUser()
    {
      return Valor("Win32_ComputerSystem", "UserName");
    }

    public static string GetComputerType()
    {
      // The raw WMI code is returned as text; nothing here maps it to a name.
      return Valor("Win32_ComputerSystem", "PCSystemType");
    }

    public static string GetDomain()
    {
      return Valor("Win32_ComputerSystem", "Domain");
    }

    public static string GetPrimaryOwnerName()
    {
      return Valor("Win32_ComputerSystem", "PrimaryOwnerName");
    }

    public static string GetWinUUID()
    {
      return Valor("Win32_ComputerSystemProduct", "UUID");
    }

    // Según el fabricante y el modelo que reporta el hipervisor
    public static bool IsVirtualMachine()
    {
      // Concatenation treats a null manufacturer or model as empty, so missing values match no
      // marker and give false. Lower-casing makes the substring match case-insensitive.
      string equipo = (GetComputerManufacturer() + " " + GetComputerModel()).ToLower();
      foreach (string marca in new string[] { "virtual", "vmware", "qemu", "kvm", "xen" })
        if (equipo.Contains(marca))
          return true;
      return false;
    }

    public static string GetBIOSVersion()
    {
      return Valor("Win32_BIOS", "SMBIOSBIOSVersion");
    }

    public static string GetBIOSDate()
    {
      return Fecha(Valor("Win32_BIOS", "ReleaseDate"), FormatoFecha);
    }

    //############################## Sistema operativo

    public static string GetOSversion()
    {
      return Valor("Win32_OperatingSystem", "Version");
    }

    public static string GetOSProductCode()
    {
      return Valor("Win32_OperatingSystem", "SerialNumber");
    }

    public static string GetOSName()
    {
      return Valor("Win32_OperatingSystem", "Caption");
    }

    public static string GetOSType()
    {
      // The raw ProductType code is returned as text, with no mapping.
      return Valor("Win32_OperatingSystem", "ProductType");
    }

    // null si WMI no tiene la fecha de instalación
    public static string GetOSInstallDate()
    {
      return Fecha(Valor("Win32_OperatingSystem", "InstallDate"), FormatoDia);
    }

    public static string GetOSArchitecture()
    {
      return Valor("Win32_OperatingSystem", "OSArchitecture");
    }

    public static string GetOSLastBootUpTime()
    {
      return Fecha(Valor("Win32_OperatingSystem", "LastBootUpTime"), FormatoFecha);
    }

    public static string GetOSCountryCode()
    {
      return Valor("Win32_OperatingSystem", "CountryCode");
    }

    // Licencia de Windows, en los campos de la clase OperatingSystem
    private static OperatingSystem GetLicencia()
    {
      OperatingSystem os = new OperatingSystem();
      // With several instances the last one's values win; with none, os keeps whatever its
      // constructor sets. Missing properties become empty strings through Convert.ToString.
      foreach (ManagementBaseObject mo in Consultar("SoftwareLicensingService"))
      {
        os.OA3xOriginalProductKey = Convert.ToString(mo["OA3xOriginalProductKey"]);
        os.OA3xOriginalProductKeyDescription = Convert.ToString(mo["OA3xOriginalProductKeyDescription"]);
        os.Version = Convert.ToString(mo["Version"]);
        os.IsKeyManagementServiceMachine = Convert.ToString(mo["IsKeyManagementServiceMachine"]);
      }
      return os;
    }

    /// <summary>
    /// Each of these four getters runs the SoftwareLicensingService query again and keeps one
    /// field.
    /// </summary>
    public static string GetOSProductKey()
    {
      return GetLicencia().OA3xOriginalProductKey;
    }

    public static string GetOSProductKeyDescription()
    {
      return GetLicencia().OA3xOriginalProductKeyDescription;
    }

    public static string GetOSProductVersionFull()
    {
      return GetLicencia().Version;
    }

    public static string GetIsKMSMachine()
    {
      return GetLicencia().IsKeyManagementServiceMachine;
    }

    //############################## Red

    // Interfaces de red activas, sin la de loopback
    private static List<NetworkInterface> Interfaces()
    {
      List<NetworkInterface> lista = new List<NetworkInterface>();
      // The order is whatever GetAllNetworkInterfaces returns. Interfaces that are not Up are left
      // out along with loopback.
      foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
          lista.Add(ni);
      return lista;
    }

    public static string GetMACAddress()
    {
      // Takes the first active interface's address as PhysicalAddress.ToString prints it, hex
      // digits without separators. Gives an empty string when no interface qualifies.
      foreach (NetworkInterface ni in Interfaces())
        return ni.GetPhysicalAddress().ToString();
      return "";
    }

    // Direcciones IPv4 de las interfaces activas, separadas por comas
    public static string GetIPAddress()
    {
      List<string> ips = new List<string>();
      // IPv6 addresses are skipped. Two interfaces with one IPv4 each give "a, b"; none give an
      // empty string.
      foreach (NetworkInterface ni in Interfaces())
        foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
          if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
            ips.Add(ip.Address.ToString());
      return string.Join(", ", ips);
    }

    //############################## Listas

    // Discos locales (DriveType 3), tamaños en GB
    public static List<DriveInfo> GetDrives()
    {
      List<DriveInfo> lista = new List<DriveInfo>();
      foreach (ManagementBaseObject mo in Consultar("Win32_LogicalDisk"))
      {
        // A missing DriveType converts to 0 and is skipped as well.
        if (Convert.ToInt32(mo["DriveType"]) != 3)
          continue;
        DriveInfo di = new DriveInfo();
        // Only the first character of DeviceID is kept, so "C:" becomes 'C'.
        di.DriveLetter = mo["DeviceID"].ToString()[0];
        // Integer division truncates to whole GB: 511101108224 bytes give 476, and 1073741823 free
        // bytes give 0. A missing Size or FreeSpace converts to 0.
        di.TotalSize = (Int32)(Convert.ToUInt64(mo["Size"]) / GB);
        di.FreeSpace = (Int32)(Convert.ToUInt64(mo["FreeSpace"]) / GB);
        lista.Add(di);
      }
      return lista;
    }

    // Texto de un arreglo de códigos de caracteres de WMI, sin los ceros de relleno
    private static string Caracteres(object codigos)
    {
      // The property must be a ushort array for the cast; null gives an empty string. Skipping
      // each zero drops the padding, so codes 72, 80, 0 give two characters.
      string texto = "";
      if (codigos != null)
        foreach (ushort c in (ushort[])codigos)
          if (c != 0)
            texto += (char)c;
      return texto;
    }

    public static MonitorInfo[] GetMonitors()
    {
      List<MonitorInfo> lista = new List<MonitorInfo>();
      // WmiMonitorID is queried in root\WMI, the one query here that leaves the default scope.
      foreach (ManagementBaseObject mo in Consultar("WmiMonitorID", @"root\WMI"))
      {
        MonitorInfo monitor = new MonitorInfo();
        monitor.Name = Caracteres(mo["UserFriendlyName"]);
        monitor.SerialNumber = Caracteres(mo["SerialNumberID"]);
        lista.Add(monitor);
      }
      return lista.ToArray();
    }

    public static List<Impresora> GetPrinters()
    {
      List<Impresora> lista = new List<Impresora>();
      foreach (ManagementBaseObject mo in Consultar("Win32_Printer"))
      {
        Impresora impresora = new Impresora();
        impresora.Nombre = Convert.ToString(mo["Name"]);
        impresora.DriverName = Convert.ToString(mo["DriverName"]);
        impresora.Location = Convert.ToString(mo["Location"]);
        impresora.PortName = Convert.ToString(mo["PortName"]);
        impresora.DeviceID = Convert.ToString(mo["DeviceID"]);
        lista.Add(impresora);
      }
      // Printers whose Impresora values are Equals collapse to the first one read, before sorting.
      return Depurar(lista);
    }

    // Programas instalados: claves Uninstall de la vista de 64 bits y de WOW6432Node (32 bits)
    public static List<SoftwareInfo> GetSoftwareInfo()
    {
      List<SoftwareInfo> lista = new List<SoftwareInfo>();
      // Opening the 64-bit view explicitly keeps the first path from being redirected to
      // WOW6432Node when the process runs as 32-bit. The second path is then read by name and
      // flagged as 32-bit.
      using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
      {
        LeerSoftware(hklm, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true, lista);
        LeerSoftware(hklm, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", false, lista);
      }
      return Depurar(lista);
    }

    private static void LeerSoftware(RegistryKey hklm, string ruta, bool is64bit, List<SoftwareInfo> lista)
    {
      using (RegistryKey uninstall = hklm.OpenSubKey(ruta))
      {
        // A view with no such Uninstall key adds nothing.
        if (uninstall == null)
          return;
        foreach (string id in uninstall.GetSubKeyNames())
        {
          using (RegistryKey programa = uninstall.OpenSubKey(id))
          {
            // Las claves sin DisplayName no son programas instalados (componentes, parches)
            if (programa.GetValue("DisplayName") == null)
              continue;
            SoftwareInfo sw = new SoftwareInfo();
            // ID is the subkey name itself.
            sw.ID = id;
            sw.Name = Convert.ToString(programa.GetValue("DisplayName"));
            sw.Company = Convert.ToString(programa.GetValue("Publisher"));
            sw.Version = Convert.ToString(programa.GetValue("DisplayVersion"));
            // InstallDate is copied as the registry text, not run through Fecha. Missing values
            // here become empty strings.
            sw.InstallDate = Convert.ToString(programa.GetValue("InstallDate"));
            sw.UninstallString = Convert.ToString(programa.GetValue("UninstallString"));
            sw.InstallLocation = Convert.ToString(programa.GetValue("InstallLocation"));
            sw.Is64bit = is64bit;
            lista.Add(sw);
          }
        }
      }
    }

    // Usuarios con sesión iniciada, con el tipo y la hora de inicio de su sesión
    public static List<UsuarioLogeado> LoggedUsers()
    {
      // Indexed by the LogonId text; a repeated LogonId keeps the last session read.
      Dictionary<string, ManagementBaseObject> sesiones = new Dictionary<string, ManagementBaseObject>();
      foreach (ManagementBaseObject mo in Consultar("Win32_LogonSession"))
        sesiones[Convert.ToString(mo["LogonId"])] = mo;

      List<UsuarioLogeado> lista = new List<UsuarioLogeado>();
      foreach (ManagementBaseObject mo in Consultar("Win32_LoggedOnUser"))
      {
        ManagementBaseObject sesion;
        // Rows whose LogonId has no session are skipped, e.g. LogonId 8 when only session 7
        // exists.
        if (!sesiones.TryGetValue(Clave(mo["Dependent"], "LogonId"), out sesion))
          continue;
        UsuarioLogeado usr = new UsuarioLogeado();
        // Builds DOMAIN\name from the Antecedent path, e.g. CORP\ana.
        usr.Usuario = Clave(mo["Antecedent"], "Domain") + "\\" + Clave(mo["Antecedent"], "Name");
        // LogonType is kept as its raw code text.
        usr.TipoCnx = Convert.ToString(sesion["LogonType"]);
        usr.FechaCnx = Fecha(sesion["StartTime"], FormatoFecha);
        lista.Add(usr);
      }
      return Depurar(lista);
    }

    // Miembros del grupo Administradores, que se busca por su SID porque su nombre depende del idioma
    public static List<UsuarioAdministrador> AdminUsers()
    {
      string grupo = null;
      // If several groups match, the last name wins. If none does, grupo stays null, and because
      // Clave never returns null the filter below skips every row, so the list is empty.
      foreach (ManagementBaseObject mo in Consultar("Win32_Group"))
        if (Convert.ToString(mo["SID"]) == "S-1-5-32-544")
          grupo = Convert.ToString(mo["Name"]);

      List<UsuarioAdministrador> lista = new List<UsuarioAdministrador>();
      foreach (ManagementBaseObject mo in Consultar("Win32_GroupUser"))
      {
        // Membership rows of any other group are skipped, e.g. a member of Usuarios.
        if (Clave(mo["GroupComponent"], "Name") != grupo)
          continue;
        UsuarioAdministrador usr = new UsuarioAdministrador();
        usr.Usuario = Clave(mo["PartComponent"], "Name");
        usr.Grupo = grupo;
        // Equipo takes the member path's Domain key.
        usr.Equipo = Clave(mo["PartComponent"], "Domain");
        lista.Add(usr);
      }
      return Depurar(lista);
    }

    public static List<UsuarioLocal> LocalUsers()
    {
      List<UsuarioLocal> lista = new List<UsuarioLocal>();
      foreach (ManagementBaseObject mo in Consultar("Win32_UserAccount"))
      {
        UsuarioLocal usr = new UsuarioLocal();
        usr.Usuario = Convert.ToString(mo["Name"]);
        usr.Descripcion = Convert.ToString(mo["Description"]);
        usr.Dominio = Convert.ToString(mo["Domain"]);
        // Unlike the other dates, a missing InstallDate becomes an empty string here rather than
        // null.
        usr.FechaInstall = Fecha(mo["InstallDate"], FormatoDia) ?? "";
        // The LocalAccount value is stored as its text.
        usr.EsLocal = Convert.ToString(mo["LocalAccount"]);
        usr.NombreCompleto = Convert.ToString(mo["FullName"]);
        usr.SID = Convert.ToString(mo["SID"]);
        usr.SIDType = Convert.ToString(mo["SIDType"]);
        usr.Status = Convert.ToString(mo["Status"]);
        lista.Add(usr);
      }
      return Depurar(lista);
    }

    public static List<CarpetaCompartida> CarpetasCompartidas()
    {
      List<CarpetaCompartida> lista = new List<CarpetaCompartida>();
      foreach (ManagementBaseObject mo in Consultar("Win32_Share"))
      {
        CarpetaCompartida carpeta = new CarpetaCompartida();
        carpeta.Recurso = Convert.ToString(mo["Name"]);
        carpeta.Path_Local = Convert.ToString(mo["Path"]);
        carpeta.Descripción = Convert.ToString(mo["Description"]);
        carpeta.Status = Convert.ToString(mo["Status"]);
        // Tipo holds the share's Type value as text, with no mapping.
        carpeta.Tipo = Convert.ToString(mo["Type"]);
        lista.Add(carpeta);
      }
      return Depurar(lista);
    }

    public static List<ProcesesosUsr> Procesos()
    {
      List<ProcesesosUsr> lista = new List<ProcesesosUsr>();
      foreach (ManagementBaseObject mo in Consultar("Win32_Process"))
      {
        ProcesesosUsr proceso = new ProcesesosUsr();
        proceso.Name = Convert.ToString(mo["Name"]);
        // CreationDate stays null when WMI omits it.
        proceso.CreationDate = Fecha(mo["CreationDate"], FormatoFecha);
        proceso.Caption = Convert.ToString(mo["Caption"]);
        proceso.Description = Convert.ToString(mo["Description"]);
        proceso.ExecutablePath = Convert.ToString(mo["ExecutablePath"]);
        // La carpeta del ejecutable
        proceso.Path = proceso.ExecutablePath.Substring(0, Math.Max(0, proceso.ExecutablePath.LastIndexOf('\\')));
        lista.Add(proceso);
      }
      return Depurar(lista);
    }

    // Dispositivos USB: los Plug and Play cuyo PNPDeviceID empieza con USB
    public static List<USBDevice> GetUSBDevices()
    {
      List<USBDevice> lista = new List<USBDevice>();
      foreach (ManagementBaseObject mo in Consultar("Win32_PnPEntity"))
      {
        // A missing PNPDeviceID converts to "" and fails the prefix test. The comparison ignores
        // case, so a lower-case usb prefix also counts.
        if (!Convert.ToString(mo["PNPDeviceID"]).StartsWith("USB", StringComparison.OrdinalIgnoreCase))
          continue;
        USBDevice usb = new USBDevice();
        usb.Name = Convert.ToString(mo["Name"]);
        usb.Description = Convert.ToString(mo["Description"]);
        usb.Tipo = Convert.ToString(mo["PNPClass"]);
        usb.Marca = Convert.ToString(mo["Manufacturer"]);
        usb.Modelo = Convert.ToString(mo["Caption"]);
        lista.Add(usb);
      }
      return Depurar(lista);
    }

    public static List<Device> GetDevices()
    {
      List<Device> lista = new List<Device>();
      // Runs the same query as GetUSBDevices but keeps every entity, with no filter.
      foreach (ManagementBaseObject mo in Consultar("Win32_PnPEntity"))
      {
        Device dev = new Device();
        dev.Caption = Convert.ToString(mo["Caption"]);
        dev.Description = Convert.ToString(mo["Description"]);
        dev.DeviceID = Convert.ToString(mo["DeviceID"]);
        // HardwareID is a string array. A null one becomes an empty array and gives "", and
        // several IDs are joined with ", ".
        dev.HardwareID = string.Join(", ", (string[])mo["HardwareID"] ?? new string[0]);
        dev.Manufacturer = Convert.ToString(mo["Manufacturer"]);
        dev.Name = Convert.ToString(mo["Name"]);
        dev.PNPClass = Convert.ToString(mo["PNPClass"]);
        dev.PNPDeviceID = Convert.ToString(mo["PNPDeviceID"]);
        lista.Add(dev);
      }
      return Depurar(lista);
    }
  }
}
