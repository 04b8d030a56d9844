/*
 * Shows the library's two parts on a cart model. A patcher answers an added price with a
 * replacement of the total, and a validation service checks the total against the sum of the
 * prices.
 */
using Dalrazo.Jsons.Modelos;
using Dalrazo.Validaciones;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Validaciones.Ejemplo
{
    class Carrito
    {
        public List<int> Precios { get; } = new() { 10, 25 };
        public int Total { get; set; }
    }

    /// <summary>
    /// El total del carrito es la suma de sus precios, al corregirse se recalcula
    /// </summary>
    class ValidadorTotal : Validador<Carrito>
    {
        public override string Ruta => "/Total";
        /// <summary>
        /// No other path is returned as depending on the total, so correcting it names nothing
        /// further to check.
        /// </summary>
        protected override IEnumerable<string> DameRutasDependientes(int[] p_indices) => Array.Empty<string>();
        /// <summary>
        /// Route /Total has no ?, so p_indices carries nothing this validator needs.
        /// </summary>
        protected override bool EsValorValido(Carrito p_modelo, int[] p_indices) => p_modelo.Total == p_modelo.Precios.Sum();
        protected override bool AsignaValorValido(ref Carrito p_modelo, int[] p_indices)
        {
            p_modelo.Total = p_modelo.Precios.Sum();
            return true;
        }
    }

    static class Program
    {
        static void Main()
        {
            var carrito = new Carrito();
            // Agregar un precio a la lista obliga a recalcular el total
            var parcheador = Parcheador.Para<Carrito>()
                .Donde(Disparador.Add("/Precios/?"))
                .Lanza((modelo, operacion) => new[]
                {
                    JsonPatchOperacion.DesdeReplace(new("/Total"), modelo.Precios.Sum() + (int)operacion.Value)
                });
            // The generator sums the cart's prices and adds the operation's value as an int, so 10
            // + 25 + 5 gives a Replace of /Total with 40.
            foreach (var parche in parcheador.Parchea(carrito, JsonPatchOperacion.DesdeAdd(new("/Precios/2"), 5)))
                Console.WriteLine($"Parche: {parche.Op} {parche.Path} {parche.Value}");

            var servicio = new ServicioValidador<Carrito>(new[] { new ValidadorTotal() });
            // Total is still 0 while the prices add up to 35, so EsValorValido fails for /Total
            // here.
            Console.WriteLine($"¿/Total es válido? {servicio.Valida(ref carrito, "/Total")}");
        }
    }
}
