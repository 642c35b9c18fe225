/*
 * Runs one session against the application server through KNmBatie: it logs in, and only when the
 * login code is 0 reads the server date, runs one SQL sentence and calls ActualizarSalidas with
 * the program's name, printing each code, data and error text; disposing KNmBatie ends the
 * session.
 */
using System;
using KNmBatieBD;

namespace KNmBatieEjemplo
{
    /// <summary>
    /// Hace la parte de un cliente COM: KNmBatieEjemplo servidor servicio usuario clave sentencia
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (KNmBatie batie = new KNmBatie())
            {
                batie.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int codigo = batie.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                // datos is cast to object[] for printing, so a value that is not an array throws
                // here.
                Console.WriteLine("ProgramLogin: {0} [{1}] {2}", codigo, string.Join(", ", (object[])datos), error);
                if (codigo != 0)
                {
                    return;
                }
                Console.WriteLine("BuscarFechaServidor: {0}", batie.BuscarFechaServidor());
                codigo = batie.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                Console.WriteLine("EjecutarSQL: {0} [{1}] {2}", codigo, string.Join(", ", (object[])datos), error);
                batie.ActualizarSalidas("KNmBatieEjemplo");
            }
        }
    }
}
