using Dalrazo.Jsons.Modelos;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Estructura que devuelve los parcheadores, indica la cantidad de parches creados y lo que resta de las operaciones, adicionalmente 
    /// permite ser deconstruida 
    /// </summary>
    public readonly ref struct Operaciones
    {
        /// <summary>
        /// Operaciones que no fue capaz de parchar el parcheador
        /// </summary>
        public ReadOnlySpan<JsonPatchOperacion> Restantes { get; init; }
        /// <summary>
        /// Parches generados por el parcheador
        /// </summary>
        public JsonPatchOperacion[] Parches { get; init; }

        /// <summary>
        /// Constructor simple
        /// </summary>
        public Operaciones(ReadOnlySpan<JsonPatchOperacion> restantes, JsonPatchOperacion[] parches)
        {
            // Parches may be null when nothing matched, so callers compare Restantes by reference
            // before they use Parches.
            Restantes = restantes;
            Parches = parches;
        }

        /// <summary>
        /// Para extraer los campos
        /// </summary>
        /// <param name="p_restantes"><see cref="Restantes"/></param>
        /// <param name="p_parches"><see cref="Parches"/></param>
        public void Deconstruct(out ReadOnlySpan<JsonPatchOperacion> p_restantes, out JsonPatchOperacion[] p_parches)
        {
            p_restantes = Restantes;
            p_parches = Parches;
        }

    }

    /// <summary>
    /// Define el comportamiento de los parcheadores y su uso está dado a través de 
    /// la estructura <see cref="CreadorDeParcheador{TModelo}"/>. Esta interfaz define el comportamiento
    /// que deben tener los parcheadores, los parcheadores no son iguales a las validaciones que sólo se ocupan 
    /// de la consistencia de la máquina de estados y son muy sencillas de crear.
    /// El uso específico de los parcheadores es definir que parches revisarán cuando llegue una operación
    /// que altere el estados, esto da la posibilidad que las máquinas de estados sean configurables, ante la posibilidad de que una misma operación revisa un parcheador 
    /// y este crea un grupo de parches, esto le indica a los desarrolladores que puede separar 
    /// cada validación ubicandolas en el orden que necesitan y si es necesario en distintos parcheadores...
    /// </summary>
    interface IParcheador
    {
        /// <summary>
        /// Arroja las operaciones restantes y los parches finales del parcheado
        /// </summary>
        /// <param name="p_modelo">Entidad de la máquina de estados</param>
        /// <param name="p_operaciones">Operaciones hasta ese momento calculadas</param>
        /// <returns><see cref="Operaciones"/></returns>
        Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones);
    }

    /// <summary>
    /// Creador de parcheadores
    /// </summary>
    /// <remarks>
    /// Presente para crear variantes como parcheadores anidados con parcheadores 
    /// </remarks>
    public class Parcheador
    {
        public static CreadorDeParcheador<TModelo> Para<TModelo>() => new();
    }

    /// <summary>
    /// Guarda el parcheador y es el que se usa en las operaciones de parcheo de la máquina de estados
    /// </summary>
    /// <typeparam name="TModelo">Modelo de datos de la máquina de estados y con que se usa el 
    /// <see cref="CreadorDeParcheador{TModelo}"/></typeparam>
    /// <see cref="CreadorDeParcheador{TModelo}"/>
    public struct Parcheador<TModelo>
    {
        internal IParcheador Instancia { get; init; }

        internal Parcheador(IParcheador p_parcheador)
        {
            Instancia = p_parcheador;
        }

        /// <summary>
        /// Realiza el parcheo de las operaciones
        /// </summary>
        /// <param name="p_modelo">Modelo de datos de la máquina de estados</param>
        /// <param name="p_operaciones">Operaciones</param>
        /// <returns>Parches</returns>
        public JsonPatchOperacion[] Parchea(TModelo p_modelo, params JsonPatchOperacion[] p_operaciones)
        {
            // The remaining operations that no rule matched are discarded here. Only the generated
            // patches reach the caller.
            var (_, parches) = Instancia.Parchea(p_modelo, p_operaciones);
            return parches;
        }

    }

    public enum OpcionesParcheadorRepetible
    {
        /// <summary>
        /// Si falta un parcheador no falla y continua con la operación 
        /// </summary>
        IgnoraOperacionesSinParcheador
    }

    /// <summary>
    /// This applies the inner parcheador again and again until every operation has been consumed.
    /// </summary>
    class ParcheadorRepetible : IParcheador
    {
        private readonly IParcheador parcheador;
        private readonly OpcionesParcheadorRepetible opciones;

        public ParcheadorRepetible(IParcheador p_parcheador, OpcionesParcheadorRepetible p_opciones)
        {
            parcheador = p_parcheador;
            opciones = p_opciones;
        }
        public ParcheadorRepetible(IParcheador p_parcheador)
            : this(p_parcheador, OpcionesParcheadorRepetible.IgnoraOperacionesSinParcheador)
        {
        }

        public Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            var v_resto = p_operaciones;
            IEnumerable<JsonPatchOperacion> v_parches = Array.Empty<JsonPatchOperacion>();
            while (!v_resto.IsEmpty)
            {
                var (restantes, parches) = parcheador.Parchea(p_modelo, v_resto);
                // Span equality compares the start and the length, not the contents, so this
                // detects the case where the inner parcheador returned the same slice unchanged.
                if (restantes == v_resto) // No hubo cambios del parcheador
                {
                    if (opciones == OpcionesParcheadorRepetible.IgnoraOperacionesSinParcheador)
                    {
                        // Skipping one operation guarantees progress, so the loop always ends. The
                        // skipped operation produces no patch.
                        restantes = restantes.Slice(1); // Elimina el parcheo fallido y continúa
                    }
                    else
                    {
                        // This branch is only reachable with an option value other than
                        // IgnoraOperacionesSinParcheador, which the enum does not define.
                        break;
                    }
                }
                else
                {
                    v_parches = v_parches.Concat(parches);
                }
                v_resto = restantes;
            }
            // The remainder is always empty when the loop ends this way, because every operation
            // was either patched or skipped.
            return new Operaciones(v_resto, v_parches.ToArray());
        }
    }

    class ParcheadorUnico<TModelo> : IParcheador
    {
        readonly Func<TModelo, JsonPatchOperacion, IEnumerable<JsonPatchOperacion>> generador;
        readonly Disparador disparador;

        public ParcheadorUnico(Func<TModelo, JsonPatchOperacion, IEnumerable<JsonPatchOperacion>> p_generador, Disparador p_disparador)
        {
            generador = p_generador;
            disparador = p_disparador;
        }

        public Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            // A null Parches together with the same span signals no match to the callers.
            if (p_operaciones.Length < 1) return new Operaciones(p_operaciones, null);
            var operacion = p_operaciones[0];
            if (!disparador.SeDisparaPor(operacion)) return new Operaciones(p_operaciones, null);
            // Exactly one operation is consumed per successful call.
            var restante = p_operaciones.Slice(1);
            var parches = generador((TModelo)p_modelo, operacion).ToArray();
            return new Operaciones(restante, parches);
        }
    }

    class ParcheadorCombinado : IParcheador
    {
        readonly IParcheador[] parcheadores;

        public ParcheadorCombinado(params IParcheador[] p_parcheadores)
        {
            parcheadores = p_parcheadores;
        }

        public Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            // The first parcheador whose remainder differs from the input wins. Later ones are not
            // tried for that call.
            foreach (var parcheador in parcheadores)
            {
                var resto = parcheador.Parchea(p_modelo, p_operaciones);
                if (resto.Restantes != p_operaciones) return resto;
            }
            return new Operaciones(p_operaciones, null);
        }
    }

    class ParcheadorMultiple<TModelo> : IParcheador
    {
        readonly Func<TModelo, JsonPatchOperacion[], IEnumerable<JsonPatchOperacion>> generador;
        readonly Disparador[] disparadores;

        public ParcheadorMultiple(Func<TModelo, JsonPatchOperacion[], IEnumerable<JsonPatchOperacion>> p_generador, params Disparador[] p_disparadores)
        {
            generador = p_generador;
            disparadores = p_disparadores;
        }

        // Se sigue el orden de los disparadores, es decir la primer operación que se dispare por el primer disparador
        // será la primer operación.
        // Objetivo: Evitar fallos cuando la secuencia de operaciones son interrumpidas por alguna otra operación
        public Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            // This needs at least as many operations as disparadores, and only the first
            // disparadores.Length operations are examined.
            if (p_operaciones.Length < disparadores.Length) return new Operaciones(p_operaciones, null);
            var disparadoresRestantes = new List<Disparador>(disparadores);
            // Solo buscará dentro de las primeras operaciones
            int n = 0;
            ReadOnlySpan<JsonPatchOperacion> operaciones = p_operaciones.Slice(0, disparadores.Length);
            var usadas = new bool[disparadores.Length];
            // After each match n resets to 0 and the next disparador scans the window from the
            // start, skipping the operations already taken. For example, with operations [B, A]
            // and disparadores [A, B], A matches at n=1, then B matches at n=0.
            while (disparadoresRestantes.Any() && n < disparadores.Length)
            {
                var disparador = disparadoresRestantes[0];
                if (!usadas[n] && disparador.SeDisparaPor(operaciones[n]))
                {
                    // Remove deletes the first equal value, so duplicate disparadores are consumed
                    // one at a time.
                    disparadoresRestantes.Remove(disparador);
                    usadas[n] = true;
                    n = 0;
                }
                else
                {
                    n++;
                }
            }
            // Las operaciones cubren todos los triggers
            if (disparadoresRestantes.Any()) return new Operaciones(p_operaciones, null);
            // Each operation of the window covers exactly one disparador, so the whole window is consumed.
            var restantes = p_operaciones.Slice(disparadores.Length);
            var operacionesOrdenadas = OrdenaOperaciones(operaciones);
            var parches = generador((TModelo)p_modelo, operacionesOrdenadas).ToArray();
            return new Operaciones(restantes, parches);
        }

        private JsonPatchOperacion[] OrdenaOperaciones(ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            var arreglo = new JsonPatchOperacion[p_operaciones.Length];
            for (int i = 0; i < p_operaciones.Length; i++)
            {
                var operacion = p_operaciones[i];
                for (int j = 0; j < disparadores.Length; j++)
                {
                    var disparador = disparadores[j];
                    if (arreglo[j] == null && disparador.SeDisparaPor(operacion))
                    {
                        // Each operation goes to the slot of the first free disparador that accepts
                        // it, the same one that it covered in Parchea.
                        arreglo[j] = operacion;
                        break;
                    }
                }
            }
            return arreglo;
        }
    }

    /// <summary>
    /// This feeds the generated patches back through the same parcheador so that patches can
    /// trigger further patches.
    /// </summary>
    class ParcheadorRecursivo : IParcheador
    {
        private readonly IParcheador parcheador;

        public ParcheadorRecursivo(IParcheador p_parcheador)
        {
            parcheador = p_parcheador;
        }
        public Operaciones Parchea(object p_modelo, ReadOnlySpan<JsonPatchOperacion> p_operaciones)
        {
            var (restantes, parches) = parcheador.Parchea(p_modelo, p_operaciones);
            // A reference-equal remainder means nothing matched, so recursion stops here and
            // unbounded looping is avoided.
            if (restantes == p_operaciones) return new Operaciones(restantes, parches); // No hay parches que aplicar
            // The recursion runs on the patch array, so it ends only when the generated patches
            // stop matching.
            var (restantesDeParches, parchesDeParches) = Parchea(p_modelo, parches);// Solo busca los parches que sirven para mas parches
            // Follow-up patches are appended after the first-level patches, preserving the order
            // in which they were produced.
            if(restantesDeParches != parches) parches = parches.Concat(parchesDeParches).ToArray();
            return new Operaciones(restantes, parches);
        }
    }
}
