/*
 * Tests triggers and patchers. A trigger must fire only for its own operation type, with ? filled
 * by a numeric index; paths with extra segments do not match, and Move and Copy also match the
 * source. Patchers are built fluently from Parcheador.Para. The tests cover a single trigger,
 * several triggers delivered in trigger order, combining where the first patcher that fires wins,
 * repeating over each operation, and recursive patching of generated patches. A null result means
 * no patch was produced.
 */
using Dalrazo.Jsons.Modelos;
using Dalrazo.Validaciones;
using System;
using System.Linq;
using Xunit;

namespace Dalrazo.Validaciones.Tests
{
    public class DisparadorTests
    {
        [Fact]
        public void CadaDisparadorSeDisparaSoloPorSuTipoConCualquierIndice()
        {
            // Each trigger is paired with an operation of its own type. The double loop expects
            // only the diagonal pairs to fire, so a trigger ignores other operation types even
            // when the path matches.
            var casos = new (Disparador disparador, JsonPatchOperacion operacion)[]
            {
                (Disparador.Add("/lista/?/nombre"), JsonPatchOperacion.DesdeAdd(new("/lista/12/nombre"), 1)),
                (Disparador.Remove("/lista/?"), JsonPatchOperacion.DesdeRemove(new("/lista/0"))),
                (Disparador.Replace("/lista/?"), JsonPatchOperacion.DesdeReplace(new("/lista/3"), 1)),
                (Disparador.Move("/lista/?", "/otra/?"), JsonPatchOperacion.DesdeMove(new("/lista/1"), new("/otra/2"))),
                (Disparador.Copy("/lista/?", "/otra/?"), JsonPatchOperacion.DesdeCopy(new("/lista/1"), new("/otra/2"))),
                (Disparador.Test("/lista/?"), JsonPatchOperacion.DesdeTest(new("/lista/4"), 1)),
            };
            for (int i = 0; i < casos.Length; i++)
                for (int j = 0; j < casos.Length; j++)
                    Assert.Equal(i == j, casos[i].disparador.SeDisparaPor(casos[j].operacion));
            // A non-numeric index such as x does not fill ?.
            Assert.False(Disparador.Add("/lista/?/nombre").SeDisparaPor(JsonPatchOperacion.DesdeAdd(new("/lista/x/nombre"), 1)));
            // A path with a segment added before and after does not match, even though /lista/3
            // sits inside it.
            Assert.False(Disparador.Remove("/lista/?").SeDisparaPor(JsonPatchOperacion.DesdeRemove(new("/app/lista/3/extra"))));
        }

        [Fact]
        public void MoveYCopyTambienRevisanElOrigen()
        {
            // The destination matches in every case, so only the wrong source, a different segment
            // or an extra leading one, keeps the trigger from firing.
            Assert.False(Disparador.Move("/lista/?", "/otra/?").SeDisparaPor(JsonPatchOperacion.DesdeMove(new("/ajena/1"), new("/otra/2"))));
            Assert.False(Disparador.Copy("/lista/?", "/otra/?").SeDisparaPor(JsonPatchOperacion.DesdeCopy(new("/ajena/1"), new("/otra/2"))));
            Assert.False(Disparador.Move("/lista/?", "/otra/?").SeDisparaPor(JsonPatchOperacion.DesdeMove(new("/app/lista/1"), new("/otra/2"))));
        }
    }

    public class ParcheadorTests
    {
        static JsonPatchOperacion Add(string p_ruta) => JsonPatchOperacion.DesdeAdd(new(p_ruta), 1);
        static JsonPatchOperacion Remove(string p_ruta) => JsonPatchOperacion.DesdeRemove(new(p_ruta));
        static JsonPatchOperacion Replace(string p_ruta) => JsonPatchOperacion.DesdeReplace(new(p_ruta), 1);
        /// <summary>
        /// Turns patches into "Op Path" strings so results compare as plain arrays.
        /// </summary>
        static string[] Texto(JsonPatchOperacion[] p_parches) => p_parches.Select(p => $"{p.Op} {p.Path}").ToArray();

        /// <summary>
        /// Builds a patcher that fires on p_disparador and answers with a single Replace of p_ruta,
        /// ignoring model and operation.
        /// </summary>
        static Parcheador<string> Reemplaza(Disparador p_disparador, string p_ruta)
            => Parcheador.Para<string>().Donde(p_disparador).Lanza((m, o) => new[] { Replace(p_ruta) });

        [Fact]
        public void UnicoLanzaLosParchesDelGeneradorConModeloYOperacion()
        {
            var parcheador = Parcheador.Para<string>()
                .Donde(Disparador.Add("/lista/?"))
                .Lanza((modelo, operacion) => new[] { JsonPatchOperacion.DesdeReplace(new("/total"), modelo + operacion.Path) });

            // Only the Add matches. The generator gets the model "pedido" and that operation, so
            // the single patch carries "pedido/lista/3", and the Remove adds nothing.
            var parches = parcheador.Parchea("pedido", Add("/lista/3"), Remove("/otro"));

            Assert.Equal(new[] { "Replace /total" }, Texto(parches));
            Assert.Equal("pedido/lista/3", (string)parches[0].Value);
        }

        [Fact]
        public void MultipleEntregaLasOperacionesEnElOrdenDeLosDisparadores()
        {
            var parcheador = Parcheador.Para<string>()
                .Donde(Disparador.Add("/a/?")).Y(Disparador.Remove("/b/?"))
                .Lanzan((m, ops) => ops.Select(o => Replace(o.Path)));

            // Operations arrive as Remove then Add, yet the generator receives them in trigger
            // order, so the Add comes first.
            Assert.Equal(new[] { "Replace /a/1", "Replace /b/1" }, Texto(parcheador.Parchea("m", Remove("/b/1"), Add("/a/1"))));
            // Cada operación cubre un solo disparador aunque se dispare por varios
            var solapados = Parcheador.Para<string>()
                .Donde(Disparador.Add("/a/?")).Y(Disparador.Add("/a/1"))
                .Lanzan((m, ops) => ops.Select(o => Replace(o.Path)));
            // Add /a/1 would fire both triggers. With Add /a/2 taking the first trigger, /a/1
            // fills the second, giving /a/2 then /a/1.
            Assert.Equal(new[] { "Replace /a/2", "Replace /a/1" }, Texto(solapados.Parchea("m", Add("/a/2"), Add("/a/1"))));
            // Here /a/1 fills one trigger and Remove /x matches neither, so with a trigger left
            // unfilled the result is null.
            Assert.Null(solapados.Parchea("m", Add("/a/1"), Remove("/x")));
        }

        [Fact]
        public void SinCoincidenciaNoHayParches()
        {
            Assert.Null(Reemplaza(Disparador.Add("/a/?"), "/x").Parchea("m", Remove("/a/1")));
            var multiple = Parcheador.Para<string>()
                .Donde(Disparador.Add("/a/?")).Y(Disparador.Remove("/b/?"))
                .Lanzan((m, ops) => new[] { Replace("/x") });
            // Only the Add trigger is met, so nothing is produced.
            Assert.Null(multiple.Parchea("m", Add("/a/1")));
            // A second Add under /a does not stand in for the missing Remove under /b.
            Assert.Null(multiple.Parchea("m", Add("/a/1"), Add("/a/2")));
        }

        [Fact]
        public void CombinadoUsaElPrimerParcheadorQueSeDispara()
        {
            var primero = Reemplaza(Disparador.Add("/a/?"), "/primero");
            var segundo = Reemplaza(Disparador.Add("/a/?"), "/segundo");
            var quita = Reemplaza(Disparador.Remove("/a/?"), "/quita");

            // Both patchers fire on the Add, but the result comes only from the first one listed.
            Assert.Equal(new[] { "Replace /primero" }, Texto(Parcheador.Para<string>().Combina(primero, segundo).Parchea("m", Add("/a/1"))));
            // The chain lists quita, segundo and then one built inline. Quita does not fire on an
            // Add, so segundo is the first that fires and the inline patch is not in the result.
            var encadenado = Parcheador.Para<string>().Combina(quita).Y(segundo).Con(p => p.Donde(Disparador.Add("/a/?")).Lanza((m, o) => new[] { Replace("/ultimo") }));
            Assert.Equal(new[] { "Replace /segundo" }, Texto(encadenado.Parchea("m", Add("/a/1"))));
        }

        [Fact]
        public void RepiteParcheaCadaOperacionYSaltaLasQueNingunoParchea()
        {
            var parcheador = Parcheador.Para<string>().Repite(p => p.Donde(Disparador.Add("/a/?")).Lanza((m, o) => new[] { Replace(o.Path) }));

            // Each operation is patched on its own. Remove /x produces nothing and is skipped
            // without ending the run.
            Assert.Equal(new[] { "Replace /a/1", "Replace /a/2" }, Texto(parcheador.Parchea("m", Add("/a/1"), Remove("/x"), Add("/a/2"))));
        }

        [Fact]
        public void RecursivoParcheaLosParchesGenerados()
        {
            var parcheador = Parcheador.Para<string>().Recursivo()
                .Donde(Disparador.Add("/?"))
                .Lanza((m, o) => o.Path == "/1" ? new[] { Add("/2") } : new[] { Replace("/total") });

            // The Add /2 generated for /1 also matches /?, so it is patched in turn into Replace
            // /total, and both generated patches are returned in order.
            Assert.Equal(new[] { "Add /2", "Replace /total" }, Texto(parcheador.Parchea("m", Add("/1"))));
        }

        [Fact]
        public void RecursivoConVariosDisparadoresParcheaLosParchesGenerados()
        {
            var parcheador = Parcheador.Para<string>().Recursivo()
                .Donde(Disparador.Add("/a/?")).Y(Disparador.Remove("/b/?"))
                .Lanzan((m, ops) => ops[0].Path == "/a/1" ? new[] { Add("/a/2"), Remove("/b/2") } : new[] { Replace("/total") });

            // Remove /b/1 and Add /a/1 yield Add /a/2 and Remove /b/2, which fill both triggers
            // again. Then ops[0] is /a/2, which gives Replace /total, and all three patches are
            // returned.
            Assert.Equal(new[] { "Add /a/2", "Remove /b/2", "Replace /total" }, Texto(parcheador.Parchea("m", Remove("/b/1"), Add("/a/1"))));
        }
    }
}
