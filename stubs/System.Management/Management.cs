// STAND-IN for the framework's System.Management (WMI), which Mono does not implement.
// Only the members that Info calls. Each query is answered from an XML repository file named by
// the environment variable WMI_REPOSITORY: under its root, one element per instance, named after
// its WMI class; one child element per property. An array property holds one child element per
// item, named after the item's type (e.g. <UInt16>68</UInt16>). The query's scope, its SELECT
// list and any WHERE clause are not read: every instance of the class comes back.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
  public class ManagementObjectSearcher
  {
    private readonly string query;

    public ManagementObjectSearcher(string queryString)
    {
      query = queryString;
    }

    public ManagementObjectSearcher(string scope, string queryString) : this(queryString)
    {
    }

    public ManagementObjectCollection Get()
    {
      string clase = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
      XDocument repositorio = XDocument.Load(Environment.GetEnvironmentVariable("WMI_REPOSITORY"));
      return new ManagementObjectCollection(repositorio.Root.Elements(clase).Select(e => new ManagementBaseObject(e)).ToList());
    }
  }

  public class ManagementObjectCollection : IEnumerable
  {
    private readonly List<ManagementBaseObject> objetos;

    internal ManagementObjectCollection(List<ManagementBaseObject> objetos)
    {
      this.objetos = objetos;
    }

    public IEnumerator GetEnumerator()
    {
      return objetos.GetEnumerator();
    }
  }

  public class ManagementBaseObject
  {
    private readonly XElement instancia;

    internal ManagementBaseObject(XElement instancia)
    {
      this.instancia = instancia;
    }

    /// <summary>
    /// The property's text, an array typed after its items, or null when the instance lacks it
    /// </summary>
    public object this[string propertyName]
    {
      get
      {
        XElement propiedad = instancia.Element(propertyName);
        if (propiedad == null || !propiedad.HasElements)
          return propiedad?.Value;

        List<XElement> items = propiedad.Elements().ToList();
        Type tipo = Type.GetType("System." + items[0].Name.LocalName, true);
        Array arreglo = Array.CreateInstance(tipo, items.Count);
        for (int i = 0; i < items.Count; i++)
          arreglo.SetValue(Convert.ChangeType(items[i].Value, tipo, CultureInfo.InvariantCulture), i);
        return arreglo;
      }
    }
  }

  public static class ManagementDateTimeConverter
  {
    /// <summary>
    /// Reads a DMTF date (yyyyMMddHHmmss.ffffff and the UTC offset in minutes) as local time
    /// </summary>
    public static DateTime ToDateTime(string dmtfDate)
    {
      DateTime hora = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
      hora = hora.AddMinutes(-int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture));
      return DateTime.SpecifyKind(hora, DateTimeKind.Utc).ToLocalTime();
    }
  }
}
