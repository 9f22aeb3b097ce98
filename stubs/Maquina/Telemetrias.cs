// Stand-in for the Solribex.Maquina message contracts: telemetry, alarm records and their
// collections. Data only, with the members the views read.
using System.Collections.Generic;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

namespace Solribex.Maquina.Mensagens
{
    /// <summary>What every collection of one device's telemetry carries beside its items.</summary>
    public abstract class ColecaoTelemetriaBase
    {
        public IdentidadeDispositivoAplicando Identidade { get; set; }
        public IdentidadeSensor IdentidadeSensor { get; set; }
        public bool Visivel { get; set; } = true;
        public LegendWithPaint Legenda { get; set; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados
{
    public class SecaoTelemetriaContinua
    {
        public GeoPolygon2D Geometria { get; set; }
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
        public bool Status { get; set; }
    }

    public class TelemetriaContinuaGeometria
    {
        public IdentidadeTelemetria Identidade { get; set; }
        public List<SecaoTelemetriaContinua> Secoes { get; set; } = new List<SecaoTelemetriaContinua>();
        public List<ValorSensor> MediaSensoresSecao { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados
{
    public class TelemetriaContinuaResumidaGeometria
    {
        public IdentidadeTelemetria Identidade { get; set; }
        public GeoPolygon2D Geometria { get; set; }
        public List<ValorSensor> MediaSensoresSecao { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados
{
    public class TelemetriaPontualResumida
    {
        public IdentidadeTelemetria Identidade { get; set; }
        public List<Position2D> Geometria { get; set; } = new List<Position2D>();
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados
{
    public class TelemetriaPontual
    {
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados
{
    public class TelemetriaIntermitenteResumida
    {
        public IdentidadeTelemetria Identidade { get; set; }

        /// <summary>The uninterrupted segments, each a run of positions.</summary>
        public List<Position2D[]> Geometria { get; set; } = new List<Position2D[]>();
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados
{
    public class TelemetriaIntermitente
    {
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    public class ApontamentoAlarmeResumido
    {
        public IdentidadeTelemetria Identidade { get; set; }
        public Position2D Geometria { get; set; }
        public double Valor { get; set; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados
{
    public class ApontamentoAlarme
    {
        public List<ValorSensor> ColecaoValorSensor { get; set; } = new List<ValorSensor>();
    }
}
