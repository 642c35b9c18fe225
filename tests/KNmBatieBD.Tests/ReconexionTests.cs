using System.Runtime.InteropServices;
using KNmBatieWCF;
using Xunit;

namespace KNmBatieBD.Tests
{
    /// <summary>
    /// Reinician el servidor: la sesion de KNmBatie se pierde
    /// </summary>
    public class ReconexionTests : PruebaConServidor
    {
        public ReconexionTests() : base(18091)
        {
        }

        private void ReiniciaServidor()
        {
            host.Close();
            // host is replaced so that the base Dispose closes the new host; the port stays the
            // same and the old sessions are lost.
            host = ServicioKNmBatie.Abrir(puerto);
        }

        private object LeeRegistros(KNmBatie batie)
        {
            object parametros = "p";
            object propietario = "o";
            int registros;
            return batie.AS_GetRecords("dspReconexion", -1, out registros, 0, "SELECT", ref parametros, ref propietario);
        }

        [Fact]
        public void SesionPerdida_GenericAvisaYAS_GetRecordsIngresaDeNuevo()
        {
            using (KNmBatie batie = Ingresa())
            using (KNmBatie otro = Ingresa())
            {
                object propietario = "o";
                object datos;
                int errores;
                // The package is stored in the static table, which survives the restart, so the
                // read afterwards still returns it.
                batie.AS_ApplyUpdates("dspReconexion", new byte[] { 9 }, 0, out errores, ref propietario);
                ReiniciaServidor();

                COMException e = Assert.Throws<COMException>(() => otro.Generic(new object[] { "a" }, out datos));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
                Assert.Equal(new byte[] { 9 }, LeeRegistros(batie));
            }
        }

        [Fact]
        public void SesionPerdida_IngresoRechazado_LanzaCOMExceptionConElTexto()
        {
            using (KNmBatie batie = Ingresa())
            {
                object datos;
                string error;
                // This rejected login leaves an empty key as the last credentials, so the new
                // login inside AS_GetRecords fails with the server's text.
                batie.ProgramLogin(new object[] { "admin", "" }, out datos, out error);
                ReiniciaServidor();

                COMException e = Assert.Throws<COMException>(() => LeeRegistros(batie));
                Assert.Equal("Usuario o clave vacios", e.Message);
            }
        }
    }
}
