/*
 * Tests check the service's results through Corrida runs: one shared run with a receiver for the
 * normal path, and separate runs for failure cases. Each check reads the generated report XML, the
 * logged events or the text the receiver got.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Index_Your_Hardware_Service.Tests
{
  public class CorridaConReceptor : Corrida
  {
    /// <summary>
    /// Passing true selects the receiver case; the no-receiver test below passes false.
    /// </summary>
    public CorridaConReceptor() : base(true)
    {
    }
  }

  /// <summary>
  /// Los trabajos del servicio, sobre una sola corrida con el receptor
  /// </summary>
  public class ServicioTests : IClassFixture<CorridaConReceptor>
  {
    /// <summary>
    /// xUnit builds one CorridaConReceptor for the whole class, so every test here reads the same
    /// run's results.
    /// </summary>
    private readonly Corrida corrida;

    public ServicioTests(CorridaConReceptor corrida)
    {
      this.corrida = corrida;
    }

    [Fact]
    public void Inicio_EnviaElReporteYRegistraInicioYFin()
    {
      Assert.True(File.Exists(corrida.Reporte));
      Assert.Contains("ExecGenXml(): Inicio", corrida.Eventos);
      Assert.Contains("ExecGenXml(): End OK", corrida.Eventos);
    }

    [Fact]
    public void Entrega_ElReceptorDescifraCompaniaEquipoYVersion()
    {
      string exe = Path.Combine(Corrida.Bin, "Index_Your_Hardware_Service.exe");
      // Takes the Company value from the config's add entries; Single throws if that key is
      // missing or repeated.
      string compania = XDocument.Load(exe + ".config").Descendants("add").Single(e => (string)e.Attribute("key") == "Company").Attribute("value").Value;
      string version = AssemblyName.GetAssemblyName(exe).Version.ToString();
      XElement general = XElement.Load(corrida.Reporte).Element("GENERAL_INFO");

      Assert.Equal(compania, (string)general.Element("COMPANY"));
      Assert.Equal(Corrida.Equipo, (string)general.Element("COMPUTER"));
      // Company, computer and assembly version must appear in exactly this order with these
      // separators.
      Assert.Contains("Company: " + compania + "; Computer: " + Corrida.Equipo + "; Version: " + version, corrida.Recibido);
    }

    [Fact]
    public void Inventario_TraeLosValoresDelRepositorioYDelRegistro()
    {
      XElement reporte = XElement.Load(corrida.Reporte);

      Assert.Equal("SN-42", (string)reporte.Element("HARDWARE").Element("SERIAL"));
      Assert.Equal("2022-01-10", (string)reporte.Element("HARDWARE").Element("OS_DATE_INSTALL"));
      Assert.Equal("476", (string)reporte.Element("DISKS").Element("DRIVES").Element("TOTAL_GB"));
      // The trailing space is part of the expected name.
      Assert.Equal("HP ", (string)reporte.Element("MONITORS").Element("MONITOR").Element("NAME"));
      // Sequence equality compares element by element, so the software entries must come in this
      // order.
      Assert.Equal(new[] { "Alfa 64-bit", "Beta 32-bit" },
        reporte.Element("SOFTWARES").Elements().Select(s => (string)s.Element("NAME") + " " + (string)s.Element("ARQUITECTURE")));
    }
  }

  public class FallasTests
  {
    [Fact]
    public void SinReceptor_RegistraElErrorDeIngresaXMLYTerminaOK()
    {
      // Each failure test builds its own run instead of sharing a fixture.
      Corrida corrida = new Corrida(false);

      Assert.Contains("Servicio.IngresaXML: Error", corrida.Eventos);
      Assert.Contains("ExecGenXml(): End OK", corrida.Eventos);
    }

    [Fact]
    public void SinFechaDeInstalacion_RegistraElErrorYNoEnviaNada()
    {
      // With the empty second argument, the run must log an error, never reach End OK, and leave
      // no report file.
      Corrida corrida = new Corrida(true, "");

      Assert.Contains("ExecGenXml(): Error", corrida.Eventos);
      Assert.DoesNotContain("End OK", corrida.Eventos);
      Assert.False(File.Exists(corrida.Reporte));
    }
  }
}
