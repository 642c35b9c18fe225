using System;
using System.ServiceModel;
using KNmBatieBD;
using KNmBatieWCF;

// Mono lee la configuracion de WCF sin bloqueo: dos ServiceHost creados a la vez chocan
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KNmBatieBD.Tests
{
    /// <summary>
    /// Abre el servidor suplente en un puerto propio y crea KNmBatie como lo hace un cliente COM
    /// </summary>
    public abstract class PruebaConServidor : IDisposable
    {
        protected readonly int puerto;
        protected ServiceHost host;

        protected PruebaConServidor(int puerto)
        {
            this.puerto = puerto;
            host = ServicioKNmBatie.Abrir(puerto);
        }

        protected KNmBatie Conecta()
        {
            KNmBatie batie = new KNmBatie();
            // The address and path match what ServicioKNmBatie.Abrir listens on.
            batie.Set_Appserver("localhost:" + puerto, "KNmBatieWCF");
            return batie;
        }

        protected KNmBatie Ingresa()
        {
            KNmBatie batie = Conecta();
            object datos;
            string error;
            // The login result is ignored; the stub accepts these non-empty credentials and
            // records admin as the session user.
            batie.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error);
            return batie;
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}
