using System;
using System.Linq;

namespace Dalrazo.Validaciones
{
    /// <summary>
    /// Crea parcheadores
    /// </summary>
    public struct CreadorDeParcheador<TModelo>
    {
        /// <param name="p_recursivo">Si el parcheador es recursivo significa que si genera nuevas operaciones estás se vuelven a parchear.
        /// otro comportamiento esperado es que una vez creado un parcheador no se puedan agregar disparadores o cambiarlo</param>
        public CreadorDeParcheador(bool p_recursivo)
        {
            // The flag is copied into every parcheador built from this creador, so it must be set
            // before calling Donde, Combina or Repite.
            recursivo = p_recursivo;
        }

        /// <summary>
        /// A default instance such as new() or Parcheador.Para leaves this false, so nested
        /// creadores passed to the Func overloads start out non recursive.
        /// </summary>
        readonly bool recursivo;

        /// <summary>
        /// Comienza la definición de un <see cref="Parcheador{TModelo}"/> con un <see cref="Disparador"/> 1 a 1, 
        /// es decir recibe una operación en este caso genera por lo menos una operación
        /// </summary>
        public CreadorDeParcheadorUnico<TModelo> Donde(Disparador p_disparador) => new (p_disparador, recursivo);

        /// <summary>
        /// Combina varios parcheadores creados previamente
        /// </summary>
        public CreadorDeParcheadorCombinado<TModelo> Combina(Parcheador<TModelo> p_parcheador) => new (p_parcheador.Instancia.Yield(), recursivo);

        /// <summary>
        /// Combina varios parcheadores 
        /// </summary>
        public Parcheador<TModelo> Combina(params Parcheador<TModelo>[] p_parcheadores)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorCombinado(p_parcheadores.Select(p_parcheador => p_parcheador.Instancia).ToArray()))
                              : new ParcheadorCombinado(p_parcheadores.Select(p_parcheador => p_parcheador.Instancia).ToArray()));

        /// <summary>
        /// Combina varios creadores de parcheadores separados con &&
        /// </summary>
        /// <param name="p_func"></param>
        public CreadorDeParcheadorCombinado<TModelo> Combina(Func<CreadorDeParcheador<TModelo>, Parcheador<TModelo>> p_func)
            => new (p_func.Invoke(new ()).Instancia.Yield(), recursivo);

        /// <summary>
        /// Repite un parcheador N veces
        /// </summary>
        public Parcheador<TModelo> Repite(Parcheador<TModelo> p_parcheador)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorRepetible(p_parcheador.Instancia))
                              : new ParcheadorRepetible(p_parcheador.Instancia));

        /// <summary>
        /// Repite un parcheador N veces
        /// </summary>
        public Parcheador<TModelo> Repite(Func<CreadorDeParcheador<TModelo>, Parcheador<TModelo>> p_func)
            => new (recursivo ? new ParcheadorRecursivo(new ParcheadorRepetible(p_func.Invoke(new ()).Instancia))
                              : new ParcheadorRepetible(p_func.Invoke(new ()).Instancia));

        /// <summary>
        /// Marca a un parcheador cómo recursivo, es decir si genera nuevas operaciones estás se vuelven a parchear.
        /// </summary>
        public CreadorDeParcheador<TModelo> Recursivo() => new (true);
    }
}
