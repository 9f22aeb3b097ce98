/*
 * Wraps a working device and its controllers in one object, built through a factory that checks
 * that every controller belongs to that device. Both the class and the factory are marked obsolete
 * with error set, so any use of them fails at compile time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;

namespace Solribex.Presentation.View.Components.Maquina.Veiculos
{
    [Obsolete("This class is no longer used, bind both Veicle and Implements from component", true)]
    public class VeiculoMapa
    {
        private VeiculoMapa(DispositivoTrabalhando vehicle, IEnumerable<Controlador> controladores)
        {
            Vehicle = vehicle;
            // The controllers are copied into a new observable collection.
            Controladores = new ObservableCollection<Controlador>(controladores);
        }

        public DispositivoTrabalhando Vehicle { get; }
        public ObservableCollection<Controlador> Controladores { get; }

        [Obsolete("This class is no longer used, bind both Veicle and Implements from component", true)]
        public static VeiculoMapa CreateVehicle(DispositivoTrabalhando dispositivo, IEnumerable<Controlador> controladores)
        {
            if (dispositivo == null)
                throw new Exception("Dispositivo entrou nulo");

            // An existing array is reused; any other sequence is enumerated once into an array, so
            // the checks below do not enumerate it again.
            var controllers = controladores as Controlador[] ?? controladores.ToArray();
            // An empty controller list is accepted without any identity check.
            if (!controllers.Any())
                return new VeiculoMapa(dispositivo, controllers);

            // All controllers must share the device identity of the first one; a single controller
            // that differs throws.
            if (controllers.Any(c => c.Identidade.IdentidadeDispositivo != controllers[0].Identidade.IdentidadeDispositivo))
                throw new Exception("Um dos controladores enviados não tem a mesma identidade dispositivo");

            // The shared controller identity must equal the device's own identity, otherwise the
            // throw expression raises an exception.
            return dispositivo.Identidade == controllers[0].Identidade.IdentidadeDispositivo
                       ? new VeiculoMapa(dispositivo, controllers)
                       : throw new Exception("O dispositivo e um dos controladores não tem a mesma identidade dispositivo");
        }
    }
}
