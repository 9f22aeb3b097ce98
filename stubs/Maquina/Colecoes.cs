// Stand-in for the Solribex.Maquina message contracts: one device's collections of telemetry and
// alarm records. Data only, with the members the views read.
using System.Collections.Generic;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua
{
    public class ColecaoTelemetriaContinua : ColecaoTelemetriaBase
    {
        public bool LegendaSecao { get; set; }
        public List<TelemetriaContinuaGeometria> Telemetrias { get; set; } = new List<TelemetriaContinuaGeometria>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida
{
    public class ColecaoTelemetriaContinuaResumida : ColecaoTelemetriaBase
    {
        public List<TelemetriaContinuaResumidaGeometria> Telemetrias { get; set; } = new List<TelemetriaContinuaResumidaGeometria>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida
{
    public class ColecaoTelemetriaPontualResumida : ColecaoTelemetriaBase
    {
        public List<TelemetriaPontualResumida> Telemetrias { get; set; } = new List<TelemetriaPontualResumida>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual
{
    public class ColecaoTelemetriaPontual : ColecaoTelemetriaBase
    {
        public List<TelemetriaPontual> Telemetrias { get; set; } = new List<TelemetriaPontual>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida
{
    public class ColecaoTelemetriaIntermitenteResumida : ColecaoTelemetriaBase
    {
        public List<TelemetriaIntermitenteResumida> Telemetrias { get; set; } = new List<TelemetriaIntermitenteResumida>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente
{
    public class ColecaoTelemetriaIntermitente : ColecaoTelemetriaBase
    {
        public List<TelemetriaIntermitente> Telemetrias { get; set; } = new List<TelemetriaIntermitente>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido
{
    public class ColecaoApontamentoAlarmeResumido : ColecaoTelemetriaBase
    {
        public List<ApontamentoAlarmeResumido> Alarmes { get; set; } = new List<ApontamentoAlarmeResumido>();
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme
{
    public class ColecaoApontamentoAlarme : ColecaoTelemetriaBase
    {
        public List<ApontamentoAlarme> Alarmes { get; set; } = new List<ApontamentoAlarme>();
    }
}
