using Newtonsoft.Json.Linq;

namespace Dalrazo.Jsons.Modelos
{
    /// <summary>
    /// Tipos de operación de un JSON Patch
    /// </summary>
    public enum TipoDeOperacion
    {
        Add,
        Remove,
        Replace,
        Move,
        Copy,
        Test
    }

    /// <summary>
    /// Ruta hasta un valor dentro de un documento JSON, por ejemplo /lista/1/nombre
    /// </summary>
    public readonly struct RutaJson
    {
        readonly string ruta;

        public RutaJson(string p_ruta)
        {
            ruta = p_ruta;
        }

        /// <summary>
        /// Devuelve la ruta tal como se creó
        /// </summary>
        public override string ToString() => ruta;
    }

    /// <summary>
    /// Operación de un JSON Patch, se crea con los métodos Desde...
    /// </summary>
    public class JsonPatchOperacion
    {
        public TipoDeOperacion Op { get; init; }
        public string Path { get; init; }
        /// <summary>
        /// Ruta de origen, sólo en Move y Copy
        /// </summary>
        public string From { get; init; }
        /// <summary>
        /// Valor, sólo en Add, Replace y Test
        /// </summary>
        public JToken Value { get; init; }

        public static JsonPatchOperacion DesdeAdd(RutaJson p_ruta, JToken p_valor)
            => new() { Op = TipoDeOperacion.Add, Path = p_ruta.ToString(), Value = p_valor };

        public static JsonPatchOperacion DesdeRemove(RutaJson p_ruta)
            => new() { Op = TipoDeOperacion.Remove, Path = p_ruta.ToString() };

        public static JsonPatchOperacion DesdeReplace(RutaJson p_ruta, JToken p_valor)
            => new() { Op = TipoDeOperacion.Replace, Path = p_ruta.ToString(), Value = p_valor };

        public static JsonPatchOperacion DesdeMove(RutaJson p_origen, RutaJson p_ruta)
            => new() { Op = TipoDeOperacion.Move, From = p_origen.ToString(), Path = p_ruta.ToString() };

        public static JsonPatchOperacion DesdeCopy(RutaJson p_origen, RutaJson p_ruta)
            => new() { Op = TipoDeOperacion.Copy, From = p_origen.ToString(), Path = p_ruta.ToString() };

        public static JsonPatchOperacion DesdeTest(RutaJson p_ruta, JToken p_valor)
            => new() { Op = TipoDeOperacion.Test, Path = p_ruta.ToString(), Value = p_valor };
    }
}
