// Stand-in for the Solribex.Maquina message contracts: the working device (a vehicle) and the
// controller of an implement. Data only, with the members the views read.
using System.Collections.Generic;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando
{
    public class DispositivoTrabalhando
    {
        public IdentidadeDispositivo Identidade { get; set; }
        public StatusDispositivoTrabalhando Status { get; set; } = new StatusDispositivoTrabalhando();
    }

    public class StatusDispositivoTrabalhando
    {
        public StatusSensorPosicao StatusSensorPosicao { get; set; } = new StatusSensorPosicao();
    }

    public class StatusSensorPosicao
    {
        public Position2D Posicao { get; set; }

        /// <summary>Degrees clockwise from north.</summary>
        public double Heading { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores
{
    public class Controlador
    {
        public IdentidadeControlador Identidade { get; set; }
        public ConfiguracaoControlador ConfiguracaoControlador { get; set; } = new ConfiguracaoControlador();
    }

    public class ConfiguracaoControlador
    {
        public SessaoDeTrabalho SessaoDeTrabalho { get; set; } = new SessaoDeTrabalho();
    }

    public class SessaoDeTrabalho
    {
        /// <summary>Metres behind the vehicle.</summary>
        public float Deslocamento { get; set; }
        public List<SecaoDeTrabalho> Secoes { get; set; } = new List<SecaoDeTrabalho>();
    }

    public class SecaoDeTrabalho
    {
        /// <summary>Metres to the right of the implement's centre line (left when negative).</summary>
        public float Deslocamento { get; set; }

        /// <summary>Metres.</summary>
        public double? Largura { get; set; }
        public bool Status { get; set; }
    }
}
