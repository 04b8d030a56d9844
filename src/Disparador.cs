using Dalrazo.Jsons.Modelos;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Define un disparador de operaciones, provee métodos similares a los de una operación pero al
    /// al mismo tiempo permite definir un patrón para que se actívé.
    /// </summary>
    public struct Disparador
    {
        readonly TipoDeOperacion tipo;
        readonly RutaJson ruta;
        /// <summary>
        /// This is null except for Move and Copy, and SeDisparaPor reads it only for those
        /// operation types.
        /// </summary>
        readonly RutaJson? origen;
        /// <summary>
        /// This matches each "/?" segment of a pattern, which is then rewritten to "/\d+". For
        /// example, "/lista/?/x" becomes the regex "/lista/\d+/x".
        /// </summary>
        static readonly Regex patron = new("/\\?");

        Disparador(TipoDeOperacion p_tipo, RutaJson p_ruta, RutaJson? p_origen = null)
        {
            tipo = p_tipo;
            ruta = p_ruta;
            origen = p_origen;
        }

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Add, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeAdd(RutaJson, JToken)"/>
        /// </summary>
        /// <param name="p_ruta">El patrón define cuando se dispara el disparador, 
        /// por ejemplo /app/modelo/lista/? significa que se dispara o es válido cuando la ruta de la operación sea /app/modelo/lista/1 1 es cualquier número por eso es el '?', 
        /// tambíen es válido /app/modelo/lista/?/adicional </param>
        /// <see cref="RutaJson"/>
        public static Disparador Add(string p_ruta) => new(TipoDeOperacion.Add, new(p_ruta));

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Remove, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeRemove(RutaJson)"/>
        /// </summary>
        /// <param name="p_ruta">El patrón define cuando se dispara el disparador</param>
        /// <see cref="Add(string)"/>
        public static Disparador Remove(string p_ruta) => new(TipoDeOperacion.Remove, new(p_ruta));

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Replace, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeReplace(RutaJson, JToken)"/>
        /// </summary>
        /// <param name="p_ruta">El patrón define cuando se dispara el disparador</param>
        /// <see cref="Add(string)"/>
        public static Disparador Replace(string p_ruta) => new(TipoDeOperacion.Replace, new(p_ruta));

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Move, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeMove(RutaJson, RutaJson)"/>
        /// </summary>
        /// <param name="p_origen"> El patrón define cuando se dispara el disparador</param>
        /// <param name="p_ruta"> El patrón define cuando se dispara el disparador</param>
        /// <see cref="Add(string)"/>
        public static Disparador Move(string p_origen, string p_ruta) => new(TipoDeOperacion.Move, new(p_ruta), new(p_origen));

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Copy, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeCopy(RutaJson, RutaJson)"/>
        /// </summary>
        /// <param name="p_origen"> El patrón define cuando se dispara el disparador</param>
        /// <param name="p_ruta"> El patrón define cuando se dispara el disparador</param>
        /// <see cref="Add(string)"/>
        public static Disparador Copy(string p_origen, string p_ruta) => new(TipoDeOperacion.Copy, new(p_ruta), new(p_origen));

        /// <summary>
        /// Se dispara cuando exista una operación <see cref="JsonPatchOperacion.Op"/> de tipo Test, 
        /// es similar al método <see cref="JsonPatchOperacion.DesdeTest(RutaJson, JToken)"/>
        /// </summary>
        /// <param name="p_ruta">El patrón define cuando se dispara el disparador</param>
        /// <see cref="Add(string)"/>
        public static Disparador Test(string p_ruta) => new(TipoDeOperacion.Test, new(p_ruta));

        /// <summary>
        /// Esto es sólo para probar, se puede definir en casos muy específicos pero el uso más directo es en parcheadores, detecta si la operación proporcionada
        /// es válida.
        /// </summary>
        public bool SeDisparaPor(JsonPatchOperacion p_operacion)
        {
            // The type check comes first, so a pattern never matches an operation of another kind
            // even when its path matches.
            if (p_operacion.Op != tipo) return false;
            // For Move and Copy, both From and Path must match their own patterns.
            if ((p_operacion.Op == TipoDeOperacion.Move || p_operacion.Op == TipoDeOperacion.Copy)
                && !Regex.IsMatch(p_operacion.From, $"^{patron.Replace(origen.ToString(), "/\\d+")}$")) return false;
            // The regex is anchored, so "/lista/\d+" matches neither "/app/lista/3" nor "/lista/3/extra",
            // and the characters of the pattern other than "/?" are read as regex syntax.
            return Regex.IsMatch(p_operacion.Path, $"^{patron.Replace(ruta.ToString(), "/\\d+")}$");
        }
    }

    static class ExtensionesDeIEnumerable
    {
        /// <summary>
        /// This wraps a single item in a one-element array so that it can be joined to other
        /// sequences with Concat.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T p_item) => new[] { p_item };
    }
}
