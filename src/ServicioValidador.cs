using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Manejador de validadores
    /// </summary>
    /// <typeparam name="M">Entidad de la máquina de estados</typeparam>
    public class ServicioValidador<M>
    {
        public IEnumerable<IValidador<M>> Validadores { get; }

        public ServicioValidador(IEnumerable<IValidador<M>> p_validadores)
        {
            Validadores = p_validadores;
        }

        /// <summary>
        /// Valida la máquina de estados
        /// </summary>
        /// <param name="p_modelo">Entidad de la máquina de estados</param>
        /// <param name="p_ruta">Ruta, es parte de las JsonPatchOperacion</param>
        public bool Valida(ref M p_modelo, string p_ruta)
        {
            // This throws ArgumentException when no validador matches the normalized path, and
            // InvalidOperationException when more than one does.
            var (validador, indices) = DameValidador(p_ruta);
            return Valida(validador, ref p_modelo, indices, false);
        }

        private bool Valida(IValidador<M> p_validador, ref M p_modelo, int[] p_indices, bool p_corrige)
        {
            // Dependents are validated only when the parent is valid or has been corrected, and
            // the first failure stops the chain.
            if (!p_validador.Valida(ref p_modelo, p_indices, p_corrige, out var rutasDependientes)) return false;
            foreach (var ruta in rutasDependientes)
            {
                var (validadorHijo, indicesHijos) = DameValidador(ruta);
                // Dependent paths always run with p_corrige true, so they are fixed rather than
                // only checked. A cycle among the dependent paths would recurse without end.
                if (!Valida(validadorHijo, ref p_modelo, indicesHijos, true)) return false;
            }
            return true;
        }

        public (IValidador<M>, int[]) DameValidador(string p_ruta)
        {
            // Each numeric segment is normalized to "/?" so that the path can be compared with
            // Ruta. For example, "/Componentes/2/Nombres" becomes "/Componentes/?/Nombres".
            var validador = Validadores.SingleOrDefault(v => v.Ruta.Equals(Regex.Replace(p_ruta, "/\\d+", "/?")));
            if (validador == null) throw new ArgumentException();
            var regex = new Regex("/(?<Indice>\\d+)");
            // The indices are taken left to right. For example, "/a/3/b/7" gives [3, 7].
            var indices = regex.Matches(p_ruta).Select(match => Convert.ToInt32(match.Groups["Indice"].Value)).ToArray();
            return (validador, indices);
        }
    }


    /// <summary>
    /// Punto de partida para la definición de un validador
    /// </summary>
    /// <typeparam name="M">Entidad de la máquina de estados</typeparam>
    public abstract class Validador<M> : IValidador<M>
    {
        /// <inheritdoc/>
        public abstract string Ruta { get; }

        protected abstract IEnumerable<string> DameRutasDependientes(int[] p_indices);

        protected abstract bool EsValorValido(M p_modelo, int[] p_indices);

        protected abstract bool AsignaValorValido(ref M p_modelo, int[] p_indices);

        /// <inheritdoc/>
        public bool Valida(ref M p_modelo, int[] p_indices, bool p_corrige, out IEnumerable<string> p_rutasDependientes)
        {
            // The dependent paths are computed before validation, so they are returned even when
            // the value is invalid.
            p_rutasDependientes = DameRutasDependientes(p_indices);
            if (EsValorValido(p_modelo, p_indices))
            {
                return true;
            }
            else if (!p_corrige)
            {
                return false;
            }
            // The result of the correction decides the outcome, and it only runs when p_corrige is
            // true.
            return AsignaValorValido(ref p_modelo, p_indices);
        }
    }

    /// <summary>
    /// El servicio validador necesita definiciones que provea el Validador...
    /// </summary>
    public interface IValidador<M>
    {
        /// <summary>
        /// Representa la ruta hasta el valor a validar, es como un JsonPath.
        /// Pero tiene un caracter especial '?' en reemplazo de los indices de los campos array
        /// Por ejemplo: '/Componentes/?/Nombres'
        /// </summary>
        string Ruta { get; }

        bool Valida(ref M p_modelo, int[] p_indices, bool p_corrige, out IEnumerable<string> p_rutasDependientes);
    }

}
