using Dalrazo.Jsons.Modelos;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Crea parcheadores cuya acción está dada por el patrón de la operación posible, por si sola
    /// </summary>
    public struct CreadorDeParcheadorUnico<TModelo>
    {
        /// <summary>
        /// This holds a single pattern, and adding a second one with Y turns the builder into a
        /// CreadorDeParcheadorMultiple.
        /// </summary>
        readonly Disparador disparador;
        readonly bool recursivo;

        internal CreadorDeParcheadorUnico(Disparador p_disparador, bool p_recursivo)
        {
            // The recursivo flag travels with the disparador so that Lanza can decide whether to
            // wrap the ParcheadorUnico.
            disparador = p_disparador;
            recursivo = p_recursivo;
        }

        /// <summary>
        /// Se amplía el número de <see cref="Disparador"/> y se termina la definición de un <see cref="CreadorDeParcheadorMultiple{TModelo}"/>
        /// </summary>
        public CreadorDeParcheadorMultiple<TModelo> Y(Disparador p_disparador)
            => new(disparador.Yield().Concat(p_disparador.Yield()), recursivo);

        /// <summary>
        /// Provee el generador de operaciones y termna la definición del parcheador
        /// </summary>
        public Parcheador<TModelo> Lanza(Func<TModelo, JsonPatchOperacion, IEnumerable<JsonPatchOperacion>> p_generador)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorUnico<TModelo>(p_generador, disparador))
                              : new ParcheadorUnico<TModelo>(p_generador, disparador));
    }
}
