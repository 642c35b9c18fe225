using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmBatieBD.Tests
{
    public class KNmBatieTests : PruebaConServidor
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test opens its own host on 18090 and
        /// closes it in Dispose; ReconexionTests uses another port.
        /// </summary>
        public KNmBatieTests() : base(18090)
        {
        }

        #region Llamadas del cliente

        [Fact]
        public void ProgramLogin_DevuelveCodigoYDatosDelServidor()
        {
            // Conecta is used here, not Ingresa, because this test performs the login itself; the
            // stub returns the user name as the only element of datos.
            using (KNmBatie batie = Conecta())
            {
                object datos;
                string error;
                Assert.Equal(0, batie.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
                Assert.Equal(new object[] { "admin" }, (object[])datos);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void Generic_DevuelveLaRespuestaDelServidor()
        {
            using (KNmBatie batie = Ingresa())
            {
                object datos;
                Assert.Equal(2, batie.Generic(new object[] { "a", 7 }, out datos));
                Assert.Equal(new object[] { "a", 7 }, (object[])datos);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            using (KNmBatie batie = Ingresa())
            {
                Assert.InRange(batie.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_AsignaEmpresa_EjecutarSQL()
        {
            // The stub host runs in this same process and writes to Console, so redirecting
            // Console.Out captures its ActualizarSalidas line; finally restores the console even
            // when an assertion fails.
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                using (KNmBatie batie = Ingresa())
                {
                    batie.ActualizarSalidas("NM001");
                    // AsignaEmpresa must come first, because EjecutarSQL returns the session's
                    // empresa next to the sentence, and without it that value would be null.
                    batie.AsignaEmpresa(new object[] { "EMP01" });
                    object datos;
                    string error;
                    Assert.Equal(0, batie.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                    Assert.Equal(new object[] { "EMP01", "SELECT 1" }, (object[])datos);
                }
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("admin ActualizarSalidas NM001", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            using (KNmBatie batie = Ingresa())
            {
                object datos;
                batie.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "C:/kactus", "A", "admin", out datos);
                Assert.Equal(new object[] { "C:/kactus/NM001", "C:/kactus/NM002" }, (object[])datos);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveLosElementosRecibidos()
        {
            using (KNmBatie batie = Ingresa())
            {
                Assert.Equal(3, batie.GenerarRMT(new object[] { "2026", 12, "NM" }));
            }
        }

        [Fact]
        public void Midas_EscribeYLee()
        {
            using (KNmBatie batie = Ingresa())
            {
                byte[] paquete = { 1, 2, 3 };
                object propietario = "o";
                object parametros = new object[] { "p1", 2 };
                int errores;
                int registros;
                // The stub stores the package under the provider name and returns null, which the
                // client hands back as DBNull.Value; OwnerData "o" becomes "dspEmpleados:o".
                Assert.Equal(DBNull.Value, batie.AS_ApplyUpdates("dspEmpleados", paquete, 0, out errores, ref propietario));
                Assert.Equal(0, errores);
                Assert.Equal("dspEmpleados:o", propietario);

                // The package written above comes back with one record, and the server reverses
                // Params in place and returns them through ref. OwnerData is built as
                // provider:command:params:previous owner, giving
                // dspEmpleados:SELECT:p1,2:dspEmpleados:o.
                Assert.Equal(paquete, batie.AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
                Assert.Equal(1, registros);
                Assert.Equal(new object[] { 2, "p1" }, (object[])parametros);
                Assert.Equal("dspEmpleados:SELECT:p1,2:dspEmpleados:o", propietario);
                // Contains, not Equal, because packages live in a static table shared by every
                // host in the process, so providers stored by earlier tests can be listed too.
                Assert.Contains("dspEmpleados", ((string)batie.AS_GetProviderNames()).Split(','));

                propietario = "o";
                Assert.Equal("Params:dspEmpleados", batie.AS_GetParams("dspEmpleados", ref propietario));
                Assert.Equal("dspEmpleados:fila:2", batie.AS_RowRequest("dspEmpleados", "fila", 2, ref propietario));
                // AS_GetParams and then AS_RowRequest each added the provider prefix to "o".
                Assert.Equal("dspEmpleados:dspEmpleados:o", propietario);
                Assert.Equal("dspEmpleados:a,b", batie.AS_DataRequest("dspEmpleados", new object[] { "a", "b" }));
                parametros = "p";
                batie.AS_Execute("dspEmpleados", "UPDATE", ref parametros, ref propietario);
                Assert.Equal("dspEmpleados:UPDATE:p", parametros);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmBatie batie = Ingresa();
            batie.Dispose();
            // BuscarFechaServidor needs no login on the stub, so this exception comes from the
            // closed channel.
            Assert.Throws<COMException>(() => batie.BuscarFechaServidor());
        }

        #endregion

        #region Ramas y errores

        [Fact]
        public void IngresoRechazadoYSentenciaVacia_DevuelvenUnoConElTexto()
        {
            object datos;
            string error;
            using (KNmBatie batie = Conecta())
            {
                Assert.Equal(1, batie.ProgramLogin(new object[] { "admin", "" }, out datos, out error));
                Assert.Equal("Usuario o clave vacios", error);
            }
            using (KNmBatie batie = Ingresa())
            {
                Assert.Equal(1, batie.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("Sentencia SQL vacia", error);
            }
        }

        [Fact]
        public void LlamadaSinIngreso_LanzaCOMExceptionConElTextoDelServidor()
        {
            using (KNmBatie batie = Conecta())
            {
                object datos;
                // The stub's FaultException reaches the caller as a COMException with the same
                // message.
                COMException e = Assert.Throws<COMException>(() => batie.Generic(new object[] { "a" }, out datos));
                Assert.Equal("La sesion no ha ingresado: llame primero ProgramLogin", e.Message);
            }
        }

        [Fact]
        public void EntradasCorregidas_DBNullYParametrosSueltos()
        {
            using (KNmBatie batie = Ingresa())
            {
                object datos;
                // DBNull.Value passed in place of the input array reaches the server as one empty
                // string, so Generic counts 1 and returns it.
                Assert.Equal(1, batie.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, (object[])datos);
                Assert.Equal("dsp:", batie.AS_DataRequest("dsp", DBNull.Value));

                object parametros = DBNull.Value;
                object propietario = "o";
                int registros;
                // A null command and DBNull params reach the server as empty values, so the owner
                // data is provider, empty command, empty params and the previous owner: dsp:::o.
                batie.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref propietario);
                Assert.Equal("dsp:::o", propietario);
                Assert.Equal(new object[] { "" }, (object[])parametros);

                parametros = "p1";
                propietario = "o";
                // A lone string in Params is sent as a one-element array. No package was ever
                // stored for dsp, so no record is counted.
                batie.AS_GetRecords("dsp", -1, out registros, 0, "SELECT", ref parametros, ref propietario);
                Assert.Equal("dsp:SELECT:p1:o", propietario);
                Assert.Equal(0, registros);
            }
        }

        #endregion
    }
}
