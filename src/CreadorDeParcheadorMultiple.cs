using Dalrazo.Jsons.Modelos;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Crea parcheadores cuya acción está dada por múltiples <see cref="Disparador"/>
    /// </summary>
    public struct CreadorDeParcheadorMultiple<TModelo>
    {
        /// <summary>
        /// The order of the disparadores matters, since ParcheadorMultiple matches them in this
        /// order and passes the operations to the generador in this order.
        /// </summary>
        readonly IEnumerable<Disparador> disparadores;
        /// <summary>
        /// This is carried through Y, and Lanzan wraps the ParcheadorMultiple in
        /// ParcheadorRecursivo only when it is set.
        /// </summary>
        readonly bool recursivo;

        internal CreadorDeParcheadorMultiple(IEnumerable<Disparador> p_disparadores, bool p_recursivo)
        {
            disparadores = p_disparadores;
            recursivo = p_recursivo;
        }

        /// <summary>
        /// Amplía el número de <see cref="Disparador"/> que definen este parcheador
        /// </summary>
        public CreadorDeParcheadorMultiple<TModelo> Y(Disparador p_disparador)
            => new(disparadores.Concat(p_disparador.Yield()), recursivo);

        /// <summary>
        /// Provee el generador de operaciones
        /// </summary>
        public Parcheador<TModelo> Lanzan(Func<TModelo, JsonPatchOperacion[], IEnumerable<JsonPatchOperacion>> p_generador)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorMultiple<TModelo>(p_generador, disparadores.ToArray()))
                              : new ParcheadorMultiple<TModelo>(p_generador, disparadores.ToArray()));
    }
}
