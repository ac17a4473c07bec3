using ElviLor.Encryption;
using System;
using Microsoft.Win32;
using System.Management;
using System.Xml;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Diagnostics;
using Index_Your_Hardware_Service.WSC_Explorer;
using System.Configuration;
using System.Reflection;
using Index_Your_Hardware_Service.Client;

namespace ElviLor.Client
{
  /// <summary>
  /// Obtiene info de la máquina local y la envía al servicio web
  /// </summary>
  public class Cliente
  {
    /// <summary>
    /// Constructor de la clase
    /// </summary>
    public Cliente() { }

    /// <summary>
    /// Método que llama la clase #Info y efectúa la generación del XML para luego imvocar a 
    /// Funcion IngresaXML() y enviar los datos al servicio
    /// </summary>
    public static void ExecGenXml()
    {
       // Declared outside the try so both catch blocks can still use it as the event source.
       string sSource;
       sSource = "RenvoFen Explorer";
      try
      {
        
        // Each log entry opens and disposes its own EventLog handle, with Source set before
        // writing.
        using (EventLog eventLog = new EventLog("Application"))
        {
          eventLog.Source = sSource;
          eventLog.WriteEntry("ExecGenXml(): Inicio", EventLogEntryType.Information); 
        }

        String versionCli;
        string LIB_Company;
        String nombrePC;

        // One key encrypts all four values sent below, so the receiving service has to decrypt
        // each of them with this same key. A change here must be made on both ends.
        String sEncKey = "REPLACE_WITH_32_CHAR_AES_KEY____";

        //Obtiene la versión del assembly
        versionCli = Assembly.GetEntryAssembly().GetName().Version.ToString();
        /*
        Obtiene los valores de la sección appSettings en el archivo de configuración de la aplicación
        y los asigna a las variables respectivas
        */
        LIB_Company = ConfigurationManager.AppSettings["Company"];
        // Upper-cased so that the name sent as a separate argument matches the COMPUTER element,
        // which GenerateGeneralInfo also upper-cases.
        nombrePC = Info.GetComputerName().ToUpper();

       
        //Instancia el objeto xmlDoc de tipo XmlDocument
        XmlDocument xmlDoc = new XmlDocument();

        //Invoca la función CrearXML y guarda el objeto generado en memoria
        xmlDoc = CreateXML(xmlDoc, versionCli, LIB_Company);

   
        //Variable para guardar el XML que se enviará al servicio
        string xmlString;

        //Lee el contenido del objeto xmlDoc a un objeto StringWriter y lo guarda en memoria
       StringWriter sw = new StringWriter();
       // The XML is serialized in plain text before any encryption. COMPANY and CLI_VERSION inside
       // it therefore hold the unencrypted values.
       XmlTextWriter xw = new XmlTextWriter(sw);
        xmlDoc.WriteTo(xw);
      
        //Asigna a la variable xmlString el resultado de la lectura del stream del objeto StringWriter
        xmlString = sw.ToString();

        //Instancia el objeto wsEnrollment de tipo WS_ExplorerDataClient
        using (WS_ExplorerDataClient wsEnrollment = new WS_ExplorerDataClient())
        {
          // A failure in encryption or in the service call is logged here and not rethrown. The
          // "End OK" entry below is still written, so a failed send shows only as the IngresaXML
          // error entry.
          try
          {
            // From here on LIB_Company, nombrePC and versionCli hold encrypted text and no longer
            // their plain values.
            LIB_Company = ElviLor.Encryption.AesOperation.EncryptString(sEncKey, LIB_Company);
            nombrePC = ElviLor.Encryption.AesOperation.EncryptString(sEncKey, nombrePC);
            versionCli = ElviLor.Encryption.AesOperation.EncryptString(sEncKey, versionCli);
            // The whole serialized document is encrypted as a single string, declaration included.
            xmlString = ElviLor.Encryption.AesOperation.EncryptString(sEncKey, xmlString);


            // The argument order is company, computer name, client version, the "YES" literal,
            // then the XML. It has to match the service contract.
            wsEnrollment.IngresaXML(LIB_Company, nombrePC, versionCli, "YES", xmlString);
      

            using (EventLog eventLog = new EventLog("Application"))
          {
            eventLog.Source = sSource;
            // The name is read again because nombrePC now holds encrypted text.
            eventLog.WriteEntry("Se ha ejecutado el ingreso de los datos en el servicio \n" + Info.GetComputerName().ToUpper(), EventLogEntryType.Information);
          }
          }
          catch (Exception ex)
          {
            using (EventLog eventLog = new EventLog("Application"))
          {
            eventLog.Source = sSource;
            eventLog.WriteEntry(" Servicio.IngresaXML: Error en la ejecución de IngresaXML();\n" + ex.Message, EventLogEntryType.Error);
          }

          }
        }

        // Reached whenever the XML was built, whether or not the send succeeded.
        using (EventLog eventLog = new EventLog("Application"))
        {
          eventLog.Source = sSource;
          eventLog.WriteEntry("ExecGenXml(): End OK", EventLogEntryType.Information);
        }

      }
      catch (Exception e)
      {
        // Catches failures from configuration, data gathering and XML building, so an error here
        // means nothing was sent.
        using (EventLog eventLog = new EventLog("Application"))
        {
           eventLog.Source = sSource;
           eventLog.WriteEntry("ExecGenXml(): Error en la ejecución de ExecGenXml();\n" + e.Message, EventLogEntryType.Error);
        }
      }
    }

    /// <summary>
    /// Crea el XML con la información del equipo
    /// </summary>
    /// <returns>ObjetoXML - La función retorna un objeto tipo XmlDocument</returns>
    private static XmlDocument CreateXML(XmlDocument xmlDoc, String versionCli, String Company)
    {
      // Any exception while building aborts the whole report. No partially filled document is
      // returned.
      try
      {
        XmlDeclaration xmldecl;
        System.Text.Encoding enc = System.Text.Encoding.UTF8;
        // InsertBefore with a null FirstChild on an empty document simply appends, so the
        // declaration ends up first.
        xmldecl = (XmlDeclaration)xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "xml", string.Empty);
        // HeaderName of UTF8 is "utf-8", giving encoding="utf-8" in the declaration even though
        // the text is later handled as a .NET string.
        xmldecl.Encoding = enc.HeaderName;

        //Agrega la declaración del encoding al XML
        xmlDoc.InsertBefore(xmldecl, xmlDoc.FirstChild);

        /*Guarda en memoria el elemento raiz del XML Explorer*/
        XmlNode rootNode = xmlDoc.CreateElement("EQ_INFORMATION");

        /*Agrega el elemento raiz con su contenido al XML*/
        xmlDoc.AppendChild(rootNode);

        /*Invoca al método GenerateGeneralInfo y anexa al nodo raiz el contenido
         del return de la función, la cual representa la información del nodo GENERAL_INFO*/
        rootNode.AppendChild(GenerateGeneralInfo(xmlDoc, versionCli, Company));

        /*Guarda en memoria el nodo HARDWARE de nivel 1*/
        XmlNode hard = xmlDoc.CreateElement("HARDWARE");
        // The order of AppendChild calls on rootNode fixes the section order in the report:
        // GENERAL_INFO, HARDWARE, DISKS, MONITORS, PRINTERS, SOFTWARES, USR_LOGGED, USR_ADMIN,
        // USR_LOCAL, SHARED_FOLDERS, PROCESSES, USB_DEVICE, DEVICES.
        rootNode.AppendChild(hard);//Agrega el nodo HARDWARE a rootnode

        XmlNode hardInfo = xmlDoc.CreateElement("SERIAL");  //Nodo: SERIAL
        // string.Format turns a null argument into an empty string, so a missing value gives an
        // empty element rather than an exception.
        hardInfo.InnerText = string.Format(@"{0}", Info.GetComputerSerialNumber());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("VENDOR"); //Nodo VENDOR
        hardInfo.InnerText = string.Format(@"{0}", Info.GetComputerManufacturer());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("MODEL");  //Nodo MODEL
        hardInfo.InnerText = string.Format(@"{0}", Info.GetComputerModel());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("MEMORY_MB");  //MEMORY 
        hardInfo.InnerText = string.Format(@"{0}", Info.GetMemory());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("CLOCK_SPEED");  //CPU-clock-speed
        hardInfo.InnerText = string.Format(@"{0}", Info.GetClockSpeed());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("CPU_SOCKET");  // CPU-socket
        hardInfo.InnerText = string.Format(@"{0}", Info.GetSocketCPU());
        hard.AppendChild(hardInfo);
        
        hardInfo = xmlDoc.CreateElement("CPU_CORES");  // Cores físicos
        hardInfo.InnerText = string.Format(@"{0}", Info.GetCPUCores());
        hard.AppendChild(hardInfo);

          hardInfo = xmlDoc.CreateElement("CPU_CORES_LOGIC");  // Cores lógicos
          hardInfo.InnerText = string.Format(@"{0}", Info.GetCPUCoresLogicos());
          hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("CPU_TYPE");  // CPU-type
        hardInfo.InnerText = string.Format(@"{0}", Info.GetCPUType());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_VERSION");  //OS-version
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSversion());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_CODE_PROD");  //OS-product code
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSProductCode());
        hard.AppendChild(hardInfo);

        // Element names are read by the receiving service exactly as spelled here. Renaming one
        // changes the report format.
        hardInfo = xmlDoc.CreateElement("OS_NANE");  // OS-name
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSName());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_TYPE");  // OS-type
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSType());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_DATE_INSTALL");  //OS-install-date
        // Replace is called directly on the returned value, so a null install date throws and
        // aborts the whole report. The separators change from slashes to dashes, e.g. "1/2/3"
        // becomes "1-2-3".
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSInstallDate().Replace("/", "-"));
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_ARCHITECH");  //OS-architecture
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSArchitecture());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("USER_LOGED");  // User-logged
        hardInfo.InnerText = string.Format(@"{0}", Info.GetCurrentLoggedUser());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("COMPUTER_TYPE");  // Comp-type 
        hardInfo.InnerText = string.Format(@"{0}", Info.GetComputerType());
        hard.AppendChild(hardInfo);

        // Spelled MAC_ADRR and IP_ADRR as the receiver expects.
        hardInfo = xmlDoc.CreateElement("MAC_ADRR");  // MAC-Address
        hardInfo.InnerText = string.Format(@"{0}", Info.GetMACAddress());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("IP_ADRR");  // IP-Addresses
        hardInfo.InnerText = string.Format(@"{0}", Info.GetIPAddress());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("IS_VIRTUAL");  //Is-Vitual-Machine
        hardInfo.InnerText = string.Format(@"{0}", Info.IsVirtualMachine());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("LAST_BOOT_UP");  //Last-boot-up-time-start
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSLastBootUpTime());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("BIOS_VERSION");  //BIOS-version
        hardInfo.InnerText = string.Format(@"{0}", Info.GetBIOSVersion());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("BIOS_DATE");  // BIOS-date
        hardInfo.InnerText = string.Format(@"{0}", Info.GetBIOSDate());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("COUNTRY");  //Country-code
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSCountryCode());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("DOMAIN");  // Domain
        hardInfo.InnerText = string.Format(@"{0}", Info.GetDomain());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("PRIMARY_OWNER");  //Primary-owner-name
        hardInfo.InnerText = string.Format(@"{0}", Info.GetPrimaryOwnerName());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_PRODUCT_KEY");  //Product-key
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSProductKey());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_PRODUCT_DESC");  //ProductKeyDescription
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSProductKeyDescription());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_VERSION_FULL");  //Version
        hardInfo.InnerText = string.Format(@"{0}", Info.GetOSProductVersionFull());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("OS_IsKeyManagementServiceMachine");  //OS-KMS-MACHINE
        hardInfo.InnerText = string.Format(@"{0}", Info.GetIsKMSMachine());
        hard.AppendChild(hardInfo);

        hardInfo = xmlDoc.CreateElement("WIN_UUID");  //win_uuid
        hardInfo.InnerText = string.Format(@"{0}", Info.GetWinUUID());
        hard.AppendChild(hardInfo);

           
        //Nodo DISKS
        XmlNode discs = xmlDoc.CreateElement("DISKS");
        // DriveInfo in this loop is the class at the end of this file, not System.IO.DriveInfo. A
        // type in the enclosing namespace takes precedence over a using directive.
        rootNode.AppendChild(discs); // Agrega el Nodo DISKS al nodo raiz

        //############################## Obtiene info HD
        foreach (DriveInfo di in Info.GetDrives())
        {
          XmlNode drives = xmlDoc.CreateElement("DRIVES"); // Agrega los nodos DRIVES al nodo DISKS
          discs.AppendChild(drives);

          XmlNode discInfo = xmlDoc.CreateElement("NAME");  // Nodo de cada DISK-NAME
          discInfo.InnerText = string.Format(@"{0}", di.DriveLetter);
          drives.AppendChild(discInfo);

          discInfo = xmlDoc.CreateElement("TOTAL_GB");  // Nodo de cada tamaño de DISK-NAME
          // TotalSize and FreeSpace are Int32, capped at 2,147,483,647. They must therefore arrive
          // already scaled, as the _GB names say; a byte count for a 3 GB drive would not fit.
          discInfo.InnerText = string.Format(@"{0}", di.TotalSize);
          drives.AppendChild(discInfo);

          discInfo = xmlDoc.CreateElement("FREE_GB");  // Nodo de espacio libre de cada DISK-NAME
          discInfo.InnerText = string.Format(@"{0}", di.FreeSpace);
          drives.AppendChild(discInfo);
        }

        /*Guarda en memoria el nodo MONITORS de nivel 1*/
              XmlNode monitors = xmlDoc.CreateElement("MONITORS");
        // Every section element is appended even when its list is empty, leaving an empty element
        // such as <MONITORS /> in the report.
        rootNode.AppendChild(monitors); // Agrega el nodo MONITORS a rootnode

        foreach (MonitorInfo monitor in Info.GetMonitors())
        {
          XmlNode monitori = xmlDoc.CreateElement("MONITOR");
          monitors.AppendChild(monitori);

          XmlNode monitorInfo = xmlDoc.CreateElement("NAME");  //Nodo: NAME
          // The "{0} " format adds a trailing space. NAME and SERIAL of monitors, and several
          // other fields below, reach the receiver with it.
          monitorInfo.InnerText = string.Format("{0} ", monitor.Name);
          monitori.AppendChild(monitorInfo);

          monitorInfo = xmlDoc.CreateElement("SERIAL");  //Nodo: SERIAL
          monitorInfo.InnerText = string.Format("{0} ", monitor.SerialNumber);
          monitori.AppendChild(monitorInfo);
        }

        /*Guarda en memoria el nodo PRINTERS de nivel 1*/
        XmlNode printers = xmlDoc.CreateElement("PRINTERS");
        rootNode.AppendChild(printers); // Agrega el nodo PRINTERS a rootnode

        //############################## Obtiene info printers

        foreach (Impresora impresora in Info.GetPrinters())
        {
          XmlNode printer = xmlDoc.CreateElement("PRINTER");
          printers.AppendChild(printer);

          XmlNode printInfo = xmlDoc.CreateElement("NAME");  //Nodo: NAME
          printInfo.InnerText = string.Format("{0}", impresora.Nombre);
          printer.AppendChild(printInfo);

          printInfo = xmlDoc.CreateElement("DRIVER_NAME");  //Nodo: DRIVER_NAME
          printInfo.InnerText = string.Format("{0}", impresora.DriverName);
          printer.AppendChild(printInfo);

          printInfo = xmlDoc.CreateElement("LOCATION");  //Nodo: LOCATION
          printInfo.InnerText = string.Format("{0} ", impresora.Location);
          printer.AppendChild(printInfo);

          printInfo = xmlDoc.CreateElement("PORT_NAME");  //Nodo: PORT_NAME
          printInfo.InnerText = string.Format("{0}", impresora.PortName);
          printer.AppendChild(printInfo);

          printInfo = xmlDoc.CreateElement("DEVICE_ID");  //Nodo: DEVICE_ID
          printInfo.InnerText = string.Format("{0}", impresora.DeviceID);
          printer.AppendChild(printInfo);
        }

        /*Guarda en memoria el nodo SOFTWARES de nivel 1*/
        XmlNode softwaresNode = xmlDoc.CreateElement("SOFTWARES");
        rootNode.AppendChild(softwaresNode); // Agrega el nodo SOFTWARES a rootnode

        //##############################  obtiene info softwares

        foreach (SoftwareInfo swInfo in Info.GetSoftwareInfo())
        {
          // Anything not flagged Is64bit is reported as 32-bit, including entries whose
          // architecture was never determined.
          String arq = "32-bit";
          if (swInfo.Is64bit)
          {
            arq = "64-bit";
          }

          XmlNode softwares = xmlDoc.CreateElement("SOFTWARE");
          softwaresNode.AppendChild(softwares);

          XmlNode swsInfo = xmlDoc.CreateElement("ID");  //Nodo: ID
          swsInfo.InnerText = string.Format("{0}", swInfo.ID);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("NAME");  //Nodo: NAME
          swsInfo.InnerText = string.Format("{0}", swInfo.Name);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("VERSION");  //Nodo: VERSION
          swsInfo.InnerText = string.Format("{0} ", swInfo.Version);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("VENDOR");  //Nodo: VENDOR
          swsInfo.InnerText = string.Format("{0} ", swInfo.Company);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("DATE_INSTALL");  //Nodo: DATE_INSTALL
          // Replace is called directly, so InstallDate must not be null. It starts as "" and only
          // becomes null if assigned so.
          swsInfo.InnerText = string.Format("{0} ", swInfo.InstallDate.Replace("/", "-"));
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("UNINSTALL");  //Nodo: UNINSTALL
          swsInfo.InnerText = string.Format("{0} ", swInfo.UninstallString);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("INSTALL_PATH");  //Nodo: INSTALL_PATH
          swsInfo.InnerText = string.Format("{0} ", swInfo.InstallLocation);
          softwares.AppendChild(swsInfo);

          swsInfo = xmlDoc.CreateElement("ARQUITECTURE");  //Nodo: ARQUITECTURE
          swsInfo.InnerText = string.Format("{0}", arq);
          softwares.AppendChild(swsInfo);
        }

        /*Guarda en memoria el nodo USR_LOGGED de nivel 1*/
        XmlNode usrLogeados = xmlDoc.CreateElement("USR_LOGGED");
        rootNode.AppendChild(usrLogeados); // Agrega el nodo USR_LOGGED a rootnode

        //##############################  Obtiene info de Usuarios Logeados

        foreach (UsuarioLogeado usrLoggedInfo in Info.LoggedUsers())
        {
          XmlNode usrLogs = xmlDoc.CreateElement("USER");
          usrLogeados.AppendChild(usrLogs);

          XmlNode usrLog = xmlDoc.CreateElement("NAME");
          usrLog.InnerText = string.Format("{0}", usrLoggedInfo.Usuario);
          usrLogs.AppendChild(usrLog);

          usrLog = xmlDoc.CreateElement("CNX_TYPE");
          usrLog.InnerText = string.Format("{0}", usrLoggedInfo.TipoCnx);
          usrLogs.AppendChild(usrLog);

          usrLog = xmlDoc.CreateElement("CNX_DATE");
          usrLog.InnerText = string.Format("{0} ", usrLoggedInfo.FechaCnx);
          usrLogs.AppendChild(usrLog);

        }

        /*Guarda en memoria el nodo USR_ADMIN de nivel 1*/
        XmlNode usrAdmins = xmlDoc.CreateElement("USR_ADMIN");
        rootNode.AppendChild(usrAdmins); // Agrega el nodo USR_ADMIN a rootnode

        //##############################  Obtiene info de Usuarios con permisos de administrador
        foreach (UsuarioAdministrador usrAdminInfo in Info.AdminUsers())
        {
          XmlNode usrAdm = xmlDoc.CreateElement("USER");
          usrAdmins.AppendChild(usrAdm);

          XmlNode usrAd = xmlDoc.CreateElement("NAME");
          usrAd.InnerText = string.Format("{0}", usrAdminInfo.Usuario);
          usrAdm.AppendChild(usrAd);

          usrAd = xmlDoc.CreateElement("GROUP");
          usrAd.InnerText = string.Format("{0}", usrAdminInfo.Grupo);
          usrAdm.AppendChild(usrAd);
          
        }

        /* Guarda en memoria el nodo USR_LOCAL de nivel 1*/
        XmlNode usrLocales = xmlDoc.CreateElement("USR_LOCAL");
        rootNode.AppendChild(usrLocales); // Agrega el nodo USR_LOCAL a rootnode

        //##############################  Obtiene info de Usuarios en el equipo

        foreach (UsuarioLocal usrLocalInfo in Info.LocalUsers())
        {
          XmlNode usrLocs = xmlDoc.CreateElement("USER");
          usrLocales.AppendChild(usrLocs);

          XmlNode usrLoc = xmlDoc.CreateElement("NAME");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.Usuario);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("DESCRIPTION");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.Descripcion);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("DOMAIN");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.Dominio);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("ISLOCAL");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.EsLocal);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("FULL_NAME");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.NombreCompleto);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("SID");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.SID);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("SIDTYPE");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.SIDType);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("STATUS");
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.Status);
          usrLocs.AppendChild(usrLoc);

          usrLoc = xmlDoc.CreateElement("INSTALL_DATE");
          // Same rule as DATE_INSTALL: FechaInstall must not be null, and slashes become dashes.
          usrLoc.InnerText = string.Format("{0}", usrLocalInfo.FechaInstall.Replace("/", "-"));
          usrLocs.AppendChild(usrLoc);

        }

        /*Guarda en memoria el nodo SHARED_FOLDERS de nivel 1*/
        XmlNode carpetasCompas = xmlDoc.CreateElement("SHARED_FOLDERS");
        rootNode.AppendChild(carpetasCompas); // Agrega el nodo SHARED_FOLDERS a rootnode

        //##############################  Obtiene info de las carpetas compartidas

        foreach (CarpetaCompartida carpsInfo in Info.CarpetasCompartidas())
        {
          XmlNode carpCom = xmlDoc.CreateElement("FOLDER");
          carpetasCompas.AppendChild(carpCom);

          XmlNode carp = xmlDoc.CreateElement("RESOURCE");
          carp.InnerText = string.Format("{0}", carpsInfo.Recurso);
          carpCom.AppendChild(carp);

          carp = xmlDoc.CreateElement("LOCAL_PATH");
          carp.InnerText = string.Format("{0}", carpsInfo.Path_Local);
          carpCom.AppendChild(carp);

          carp = xmlDoc.CreateElement("DESCRIPCION");
          // Descripción, with an accent, is the field's actual identifier. The element name stays
          // DESCRIPCION.
          carp.InnerText = string.Format("{0} ", carpsInfo.Descripción);
          carpCom.AppendChild(carp);

          carp = xmlDoc.CreateElement("STATUS");
          carp.InnerText = string.Format("{0}", carpsInfo.Status);
          carpCom.AppendChild(carp);

          carp = xmlDoc.CreateElement("TYPE");
          carp.InnerText = string.Format("{0}", carpsInfo.Tipo);
          carpCom.AppendChild(carp);

        }

        /*Guarda en memoria el nodo PROCESSES de nivel 1*/
        XmlNode procesos = xmlDoc.CreateElement("PROCESSES");
        rootNode.AppendChild(procesos); // Agrega el nodo PROCESSES a rootnode

        //##############################  Obtiene info de los procesos del usuario

        foreach (ProcesesosUsr procsInfo in Info.Procesos())
        {
          XmlNode procs = xmlDoc.CreateElement("PROCESS");
          procesos.AppendChild(procs);

          XmlNode proc = xmlDoc.CreateElement("NAME");
          proc.InnerText = string.Format("{0}", procsInfo.Name);
          procs.AppendChild(proc);

          proc = xmlDoc.CreateElement("CREATION_DATE");
          proc.InnerText = string.Format("{0}", procsInfo.CreationDate);
          procs.AppendChild(proc);

          proc = xmlDoc.CreateElement("CAPTION");
          proc.InnerText = string.Format("{0}", procsInfo.Caption);
          procs.AppendChild(proc);

          proc = xmlDoc.CreateElement("PATH");
          proc.InnerText = string.Format("{0} ", procsInfo.Path);
          procs.AppendChild(proc);

          proc = xmlDoc.CreateElement("DESCRIPTION");
          proc.InnerText = string.Format("{0}", procsInfo.Description);
          procs.AppendChild(proc);

          proc = xmlDoc.CreateElement("EXEC_PATH");
          proc.InnerText = string.Format("{0}", procsInfo.ExecutablePath);
          procs.AppendChild(proc);

        }

        /*Guarda en memoria el nodo USB_DEVICE de nivel 1*/
        XmlNode usbDevice = xmlDoc.CreateElement("USB_DEVICE");
        rootNode.AppendChild(usbDevice); // Agrega el nodo USB_DEVICE a rootnode

        //##############################  Obtiene info de los USB

        foreach (USBDevice usbsInfo in Info.GetUSBDevices())
        {
          XmlNode usbd = xmlDoc.CreateElement("DEVICE");
          usbDevice.AppendChild(usbd);

          XmlNode dev = xmlDoc.CreateElement("NAME");
          dev.InnerText = string.Format("{0}", usbsInfo.Name);
          usbd.AppendChild(dev);

          dev = xmlDoc.CreateElement("DESCRIPTION");
          dev.InnerText = string.Format("{0}", usbsInfo.Description);
          usbd.AppendChild(dev);

          dev = xmlDoc.CreateElement("TYPE");
          dev.InnerText = string.Format("{0}", usbsInfo.Tipo);
          usbd.AppendChild(dev);

          dev = xmlDoc.CreateElement("MANUFACTURER");
          dev.InnerText = string.Format("{0}", usbsInfo.Marca);
          usbd.AppendChild(dev);

          dev = xmlDoc.CreateElement("MODEL");
          dev.InnerText = string.Format("{0}", usbsInfo.Modelo);
          usbd.AppendChild(dev);

        }

        /*Guarda en memoria el nodo DEVICES de nivel 1*/
        XmlNode devs = xmlDoc.CreateElement("DEVICES");
        rootNode.AppendChild(devs); // Agrega el nodo DEVICES a rootnode

        //##############################  Obtiene info de los All Devices

        foreach (Device hwInfo in Info.GetDevices())
        {
          XmlNode all_dev = xmlDoc.CreateElement("DEVICE");
          devs.AppendChild(all_dev);

          XmlNode device = xmlDoc.CreateElement("CAPTION");
          device.InnerText = string.Format("{0}", hwInfo.Caption);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("DESCRIPTION");
          device.InnerText = string.Format("{0}", hwInfo.Description);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("DEVICEID");
          device.InnerText = string.Format("{0}", hwInfo.DeviceID);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("HARDWAREID");
          device.InnerText = string.Format("{0}", hwInfo.HardwareID);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("MANUFACTURER");
          device.InnerText = string.Format("{0}", hwInfo.Manufacturer);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("NAME");
          device.InnerText = string.Format("{0}", hwInfo.Name);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("PNPCLASS");
          device.InnerText = string.Format("{0}", hwInfo.PNPClass);
          all_dev.AppendChild(device);

          device = xmlDoc.CreateElement("PNPDEVICE");
          device.InnerText = string.Format("{0}", hwInfo.PNPDeviceID);
          all_dev.AppendChild(device);

        }


        /*
         * Retorna el XML cargado con la información
         */
        return xmlDoc;
      }
      catch (Exception e)
      {
        // The exception propagates to ExecGenXml, whose outer catch logs it, and nothing is sent.
        throw e;
      }

    }

    /// <summary>
    /// Método que construye el nodo <GENERAL_INFO>, con los datos generales del XML
    /// </summary>
    /// <param name="xmlDoc">XmlDocument - Contiene la estructura del XML</param>
    /// <param name="versionCli">String - Contiene la versión del cliente</param>
    /// <param name="company">String - Contiene la compañía configurada</param>
    /// <returns>xmlNode - El método retorna la sección <GENERAL_INFO> del mensaje XML</returns>
    private static XmlNode GenerateGeneralInfo(XmlDocument xmlDoc, String versionCli, String company)
    {
      // Created before the try so the catch can still return it. After a failure it holds only the
      // children added so far, e.g. COMPUTER alone.
      XmlNode info = xmlDoc.CreateElement("GENERAL_INFO");

      try
      {
        XmlNode general = xmlDoc.CreateElement("COMPUTER");
        general.InnerText = string.Format("{0}", Info.GetComputerName().ToUpper());
        info.AppendChild(general);

        general = xmlDoc.CreateElement("DATE_INFO");
        // Local time, not UTC, on a 24-hour clock. ':' in a custom format is the culture's time
        // separator.
        general.InnerText = string.Format("{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        info.AppendChild(general);

        general = xmlDoc.CreateElement("COMPANY");
        general.InnerText = string.Format("{0}", company);
        info.AppendChild(general);

        general = xmlDoc.CreateElement("CLI_VERSION");
        general.InnerText = string.Format("{0}", versionCli);
        info.AppendChild(general);

        return info;
      }
      catch
      {
        return info;
      }
    }
  }
    /// <summary>
    /// Clase que obtiene información de los software instalados en el equipo
    /// </summary>
    public class SoftwareInfo : IEquatable<SoftwareInfo>, IComparable<SoftwareInfo>
    {
        /// <summary>
        /// Every string field starts as "" so that CompareTo and the XML output never see null
        /// unless a caller assigns it.
        /// </summary>
        public string Name = "";//Nombre software instalado
        public string Company = "";//Compañía desarrolladora
        public string Version = "";//Versión
        public string ID = "";//ID
        public string InstallDate = "";//Fecha de instalación
        public string UninstallString = "";//La string qur se usa desinstalar el software
        public string InstallLocation = ""; //El path donde se instaló el software
        public bool Is64bit = false; //indica si el software es de 64 bits

        //función de esta clase para compara dos fichas de SoftwareInfo y evitar duplicados     
        public bool Equals(SoftwareInfo info)
        {
            // Identity is the name alone. Two entries with the same name but different versions or
            // architectures count as the same software.
            if (info.Name == this.Name)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(SoftwareInfo other)
        {
            // Ordering uses culture-sensitive string.CompareTo, while Equals uses ordinal ==. The
            // two can disagree on names that differ only in ways the culture ignores.
            return this.Name.CompareTo(other.Name);
        }

    }

    /// <summary>
    /// Clase en la que se obtiene información del monitor del equipo
    /// </summary>
    public class MonitorInfo
    {
        /// <summary>
        /// Only Name and SerialNumber of this class are written to the report.
        /// </summary>
        public bool valid = false;
        public String SerialNumber = "";
        public String Name = "";
        public String ManufactureYear = "";
        public String ManufactureWeek = "";
        public String PNPDeviceID = "";

    }

    /// <summary>
    /// Clase donde se consulta a los usuarios logeados
    /// </summary>
    public class UsuarioLogeado : IEquatable<UsuarioLogeado>, IComparable<UsuarioLogeado>
    {
        public string Usuario = "";//Nombre del usuario
        public string TipoCnx = "";//Tipo de conexión
        public string FechaCnx = "";//Fecha de conexión

        //función de esta clase para compara dos UsuarioLogeado y evitar duplicados     
        public bool Equals(UsuarioLogeado info)
        {
            // Identity is the user name alone, so a second session of the same user with another
            // connection type counts as a duplicate.
            if (info.Usuario == this.Usuario)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(UsuarioLogeado other)
        {
            return this.Usuario.CompareTo(other.Usuario);
        }

    }

    /// <summary>
    /// Clase en la que se obtiene información de las impresoras
    /// </summary>
    public class Impresora : IEquatable<Impresora>, IComparable<Impresora>
    {
        public string Nombre = "";  //Nombre de la impresora
        public string DriverName = "";   //Nombre del controlador
        public string Location = "";   //Ubicación fisica de la impresora
        public string PortName = "";    //Puerto de la impresora
        public string DeviceID = "";     //ID del dispositivo

        //función de esta clase para compara dos Impresora y evitar duplicados     
        public bool Equals(Impresora info)
        {
            // Printers are identified by name only. DriverName, PortName and DeviceID play no
            // part.
            if (info.Nombre == this.Nombre)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(Impresora other)
        {
            return this.Nombre.CompareTo(other.Nombre);
        }

    }

    /// <summary>
    /// Clase en la que se obtiene información del sistema operativo
    /// </summary>
    public class OperatingSystem : IEquatable<OperatingSystem>, IComparable<OperatingSystem>
    {
        /// <summary>
        /// The class name hides System.OperatingSystem inside this namespace. Unqualified
        /// references here resolve to this class.
        /// </summary>
        public string PSComputerName = "";
        public string IsKeyManagementServiceMachine = "";
        public string KeyManagementServiceLookupDomain = "";
        public string KeyManagementServiceMachine = "";
        public string OA3xOriginalProductKey = "";
        public string OA3xOriginalProductKeyDescription = "";
        public string OA3xOriginalProductKeyPkPn = "";
        public string Version = "";

        //función de esta clase para compara dos OperatingSystem y evitar duplicados     
        public bool Equals(OperatingSystem info)
        {
            // Identity and ordering use PSComputerName only.
            if (info.PSComputerName == this.PSComputerName)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(OperatingSystem other)
        {
            return this.PSComputerName.CompareTo(other.PSComputerName);
        }

    }

    /// <summary>
    /// Clase donde se extraen todos los dispositivo conectados al equipo
    /// </summary>
    public class Device : IEquatable<Device>, IComparable<Device>
    {
        public string Caption = "";
        public string Description = "";
        public string DeviceID = "";
        public string HardwareID = "";
        public string Manufacturer = "";
        public string Name = "";
        public string PNPClass = "";
        public string PNPDeviceID = "";

        //función de esta clase para compara dos Device y evitar duplicados     
        public bool Equals(Device info)
        {
            // Unlike the other classes, devices are identified by DeviceID, not by name, so
            // devices sharing a Name stay distinct.
            if (info.DeviceID == this.DeviceID)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por DeviceID.
        public int CompareTo(Device other)
        {
            return this.DeviceID.CompareTo(other.DeviceID);
        }

    }

    /// <summary>
    /// Clase que manipula los usuarios con privilegios de Administrador
    /// </summary>
    public class UsuarioAdministrador : IEquatable<UsuarioAdministrador>, IComparable<UsuarioAdministrador>
    {
        public string Usuario = "";
        public string Grupo = "";
        /// <summary>
        /// Equipo is not written to the report.
        /// </summary>
        public string Equipo = "";

        //función de esta clase para compara dos UsuarioAdministrador y evitar duplicados     
        public bool Equals(UsuarioAdministrador info)
        {
            // Identity is the user name alone. A user who belongs to several admin groups
            // collapses to one entry.
            if (info.Usuario == this.Usuario)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(UsuarioAdministrador other)
        {
            return this.Usuario.CompareTo(other.Usuario);
        }

    }

    /// <summary>
    /// Clase para obtener los usuarios locales
    /// </summary>
    public class UsuarioLocal : IEquatable<UsuarioLocal>, IComparable<UsuarioLocal>
    {
        public string Usuario = "";
        public string Descripcion = "";
        public string Dominio = "";
        public string FechaInstall = "";
        public string EsLocal = "";
        public string NombreCompleto = "";
        public string SID = "";
        public string SIDType = "";
        public string Status = "";

        //función de esta clase para compara dos UsuarioLocal y evitar duplicados     
        public bool Equals(UsuarioLocal info)
        {
            // Identity is Usuario only, so a local and a domain account with the same name count
            // as equal.
            if (info.Usuario == this.Usuario)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(UsuarioLocal other)
        {
            return this.Usuario.CompareTo(other.Usuario);
        }

    }

    /// <summary>
    /// Clase que obtiene las carpetas compartidas seestán consultando a lo interno del PC
    /// </summary>
    public class CarpetaCompartida : IEquatable<CarpetaCompartida>, IComparable<CarpetaCompartida>
    {
        public string Recurso = "";
        public string Path_Local = "";
        public string Descripción = "";
        public string Status = "";
        public string Tipo = "";

        //función de esta clase para compara dos CarpetaCompartida y evitar duplicados     
        public bool Equals(CarpetaCompartida info)
        {
            // Shares are identified by their resource name only.
            if (info.Recurso == this.Recurso)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(CarpetaCompartida other)
        {
            return this.Recurso.CompareTo(other.Recurso);
        }

    }

    /// <summary>
    /// Clase que obtiene los procesos y servicios levantados por usuarios
    /// </summary>
    public class ProcesesosUsr : IEquatable<ProcesesosUsr>, IComparable<ProcesesosUsr>
    {
        public string Name = "";
        /// <summary>
        /// ProcessName is not written to the report. NAME comes from Name.
        /// </summary>
        public string ProcessName = "";
        public string CreationDate = "";
        public string Caption = "";
        public string Path = "";
        public string Description = "";
        public string ExecutablePath = "";

        //función de esta clase para compara dos ProcesesosUsr y evitar duplicados     
        public bool Equals(ProcesesosUsr info)
        {
            // Identity is Name only. Several running instances of the same executable count as one
            // process.
            if (info.Name == this.Name)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(ProcesesosUsr other)
        {
            return this.Name.CompareTo(other.Name);
        }

    }

    /// <summary>
    /// Clase para extraer los dispositivos USB conectados al equipo y con información de los dispositivos
    /// </summary>
    public class USBDevice : IEquatable<USBDevice>, IComparable<USBDevice>
    {
        public string Name = "";
        public string Description = "";
        public string Tipo = "";
        public string Marca = "";
        public string Modelo = "";

        //función de esta clase para compara dos USBDevice y evitar duplicados     
        public bool Equals(USBDevice info)
        {
            // USB devices are identified by Name, so two identical devices with the same name
            // count as one.
            if (info.Name == this.Name)
                return true;
            else
                return false;
        }

        // función de esta clase para hacer el ordenamiento por nombre.
        public int CompareTo(USBDevice other)
        {
            return this.Name.CompareTo(other.Name);
        }

    }

    /// <summary>
    /// Clase para la consulta de información de las unidades de disco
    /// </summary>
    public class DriveInfo
    {
        /// <summary>
        /// ' ' is the value reported when no letter was assigned.
        /// </summary>
        public char DriveLetter = ' ';
        /// <summary>
        /// Int32 limits each size to 2,147,483,647 in whatever unit the filler uses.
        /// </summary>
        public Int32 TotalSize;
        public Int32 FreeSpace;
    }
}
