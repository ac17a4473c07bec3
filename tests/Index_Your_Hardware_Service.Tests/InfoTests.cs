/*
 * Calls Info directly in the test process against Corrida's repository. It checks duplicate
 * removal and sorting, drive filtering with GB truncation, and the admin-group and logon-session
 * joins.
 */
using System;
using System.IO;
using System.Linq;
using Index_Your_Hardware_Service.Client;
using Xunit;

namespace Index_Your_Hardware_Service.Tests
{
  /// <summary>
  /// Las reglas de Info, en el proceso, sobre el repositorio WMI de Corrida
  /// </summary>
  public class InfoTests
  {
    public InfoTests()
    {
      // xUnit builds a new instance for each test, so the file is rewritten and WMI_REPOSITORY set
      // before every one; the folder name is fixed, unlike Corrida's.
      Environment.SetEnvironmentVariable("WMI_REPOSITORY", Corrida.EscribirRepositorio(Path.Combine(Path.GetTempPath(), "iyhs-info"), Corrida.FechaInstalacion));
    }

    [Fact]
    public void Listas_SinDuplicadosOrdenadasYDiscosLocalesEnGB()
    {
      // Alfa has no PortName, so it reads as "". The second Zeta is dropped as a duplicate of the
      // first, and Alfa sorts ahead.
      Assert.Equal(new[] { "Alfa", "Zeta/USB001" }, Info.GetPrinters().Select(p => p.Nombre + (p.PortName == "" ? "" : "/" + p.PortName)));

      // E: is filtered out as non-local. One byte under 1 GB free truncates to 0.
      Assert.Equal(new[] { "C 476 0" }, Info.GetDrives().Select(d => d.DriveLetter + " " + d.TotalSize + " " + d.FreeSpace));
    }

    [Fact]
    public void Usuarios_AdministradoresPorSidYSesionesConSuTipo()
    {
      // luis belongs to Usuarios and is left out.
      Assert.Equal(new[] { "ana Administradores" }, Info.AdminUsers().Select(u => u.Usuario + " " + u.Grupo));

      // ex points to LogonId 8, which has no session, so only ana remains.
      Assert.Equal(new[] { "CORP\\ana 10" }, Info.LoggedUsers().Select(u => u.Usuario + " " + u.TipoCnx));
    }
  }
}
