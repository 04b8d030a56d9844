using System.Collections.Generic;
using System.Linq;
using System;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Combina varios parcheadores
    /// </summary>
    public struct CreadorDeParcheadorCombinado<TModelo>
    {
        /// <summary>
        /// Items are concatenated lazily and only materialized with ToArray in Con, so the order of
        /// Y calls is the order in which parcheadores are tried.
        /// </summary>
        readonly IEnumerable<IParcheador> parcheadores;
        /// <summary>
        /// This is carried from the creador that started the chain, and Con wraps the combined
        /// result in ParcheadorRecursivo only when it is set.
        /// </summary>
        readonly bool recursivo;

        internal CreadorDeParcheadorCombinado(IEnumerable<IParcheador> p_parcheadores, bool p_recursivo)
        {
            parcheadores = p_parcheadores;
            recursivo = p_recursivo;
        }

        /// <summary>
        /// Combina varios parcheadores
        /// </summary>
        public CreadorDeParcheadorCombinado<TModelo> Y(Parcheador<TModelo> p_parcheador)
            => new(parcheadores.Concat(p_parcheador.Instancia.Yield()), recursivo);

        /// <summary>
        /// Combina varios parcheadores en este caso genera un nuevo parcheador
        /// </summary>
        public CreadorDeParcheadorCombinado<TModelo> Y(Func<CreadorDeParcheador<TModelo>, Parcheador<TModelo>> p_func)
            => new(parcheadores.Concat(p_func.Invoke(Parcheador.Para<TModelo>()).Instancia.Yield()), recursivo);

        /// <summary>
        /// Termina la combinación de parcheadores
        /// </summary>
        public Parcheador<TModelo> Con(Parcheador<TModelo> p_parcheador)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorCombinado(parcheadores.Concat(p_parcheador.Instancia.Yield()).ToArray()))
                              : new ParcheadorCombinado(parcheadores.Concat(p_parcheador.Instancia.Yield()).ToArray()));

        /// <summary>
        /// Termina la combinación de parcheadores, generando un parcheador 
        /// </summary>
        public Parcheador<TModelo> Con(Func<CreadorDeParcheador<TModelo>, Parcheador<TModelo>> p_func)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorCombinado(parcheadores.Concat(p_func.Invoke(Parcheador.Para<TModelo>()).Instancia.Yield()).ToArray()))
                              : new ParcheadorCombinado(parcheadores.Concat(p_func.Invoke(Parcheador.Para<TModelo>()).Instancia.Yield()).ToArray()));
    }
}
