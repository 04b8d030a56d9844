/*
 * Tests the validation service with two validators: quantities may not be negative, and the total
 * must equal their sum. The quantity validator names /Total as its dependent path. The tests check
 * that validating a quantity corrects its dependent total, that an invalid validated path is only
 * reported and left unchanged, and that looking up a path with no validator throws
 * ArgumentException.
 */
using Dalrazo.Validaciones;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Dalrazo.Validaciones.Tests
{
    /// <summary>
    /// Modelo por valor, las correcciones deben llegar al pedido de quien valida
    /// </summary>
    public struct Pedido
    {
        public int[] Cantidades { get; set; }
        public int Total { get; set; }
    }

    /// <summary>
    /// Una cantidad no puede ser negativa, al corregirse queda en 0; de ella depende el total
    /// </summary>
    class ValidadorCantidad : Validador<Pedido>
    {
        /// <summary>
        /// The ? takes one index, which reaches EsValorValido and AsignaValorValido as
        /// p_indices[0]; the lookup test expects {1} for /Cantidades/1.
        /// </summary>
        public override string Ruta => "/Cantidades/?";
        protected override IEnumerable<string> DameRutasDependientes(int[] p_indices) => new[] { "/Total" };
        protected override bool EsValorValido(Pedido p_modelo, int[] p_indices) => p_modelo.Cantidades[p_indices[0]] >= 0;
        protected override bool AsignaValorValido(ref Pedido p_modelo, int[] p_indices)
        {
            // Cantidades is an array, so this write changes the array that the caller's pedido
            // refers to, even though Pedido is a struct.
            p_modelo.Cantidades[p_indices[0]] = 0;
            return true;
        }
    }

    /// <summary>
    /// El total es la suma de las cantidades
    /// </summary>
    class ValidadorTotal : Validador<Pedido>
    {
        public override string Ruta => "/Total";
        protected override IEnumerable<string> DameRutasDependientes(int[] p_indices) => Array.Empty<string>();
        protected override bool EsValorValido(Pedido p_modelo, int[] p_indices) => p_modelo.Total == p_modelo.Cantidades.Sum();
        protected override bool AsignaValorValido(ref Pedido p_modelo, int[] p_indices)
        {
            p_modelo.Total = p_modelo.Cantidades.Sum();
            return true;
        }
    }

    public class ServicioValidadorTests
    {
        static readonly ValidadorCantidad validadorCantidad = new();
        /// <summary>
        /// The quantity validator is held in a static field; the first test expects DameValidador
        /// to return this same instance.
        /// </summary>
        readonly ServicioValidador<Pedido> servicio = new(new IValidador<Pedido>[] { validadorCantidad, new ValidadorTotal() });

        [Fact]
        public void ValidaLaRutaYCorrigeLasRutasDependientes()
        {
            var pedido = new Pedido { Cantidades = new[] { 2, 3 }, Total = 0 };

            Assert.True(servicio.Valida(ref pedido, "/Cantidades/1"));
            // Quantity 3 is valid, yet the dependent /Total is corrected from 0 to 2 + 3 = 5.
            Assert.Equal(5, pedido.Total);
            var (validador, indices) = servicio.DameValidador("/Cantidades/1");
            Assert.Same(validadorCantidad, validador);
            Assert.Equal(new[] { 1 }, indices);
        }

        [Fact]
        public void LaRutaValidadaSoloSeRevisa()
        {
            var pedido = new Pedido { Cantidades = new[] { 2, -1 }, Total = 0 };

            // The -1 fails its check and Valida returns false, but neither the quantity nor the
            // dependent total is changed.
            Assert.False(servicio.Valida(ref pedido, "/Cantidades/1"));
            Assert.Equal(new[] { 2, -1 }, pedido.Cantidades);
            Assert.Equal(0, pedido.Total);
        }

        [Fact]
        public void UnaRutaSinValidadorLanzaArgumentException()
        {
            Assert.Throws<ArgumentException>(() => servicio.DameValidador("/Desconocida/1"));
        }
    }
}
