// Plays the host's part, as the Xamarin.Forms platform and its GL surface renderer would: it places
// both views, gives them a size, hands the map a little telemetry and a vehicle, and renders a frame
// of each with the GL trace on the console.
using System;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL.OpenGLES;
using Solribex.Presentation.View.Components.Maquina;
using Solribex.Presentation.View.Components.Maquina.Legendas;
using Solribex.Presentation.View.Components.Maquina.MapaShape;

GL.Trace = Console.Out;
var sprayer = new IdentidadeDispositivoAplicando("sprayer-1");
var dose = new IdentidadeSensor("dose");

// One telemetry: two sections of 3 x 3 metres side by side, both on, at the given dose values.
TelemetriaContinuaGeometria Telemetria(double latitude, float dose1, float dose2) => new TelemetriaContinuaGeometria
{
    Identidade = new IdentidadeTelemetria { IdentidadeDispositivoAplicando = sprayer },
    Secoes = new[] { (-47.0, dose1), (-46.99997, dose2) }.Select(s =>
    {
        var outline = new GeoPolyLine2D(new Position2D(latitude, s.Item1), new Position2D(latitude, s.Item1 + 0.00003),
                                        new Position2D(latitude + 0.00003, s.Item1 + 0.00003), new Position2D(latitude + 0.00003, s.Item1));
        return new SecaoTelemetriaContinua
        {
            Geometria = new GeoPolygon2D(ref outline), Status = true,
            ColecaoValorSensor = { new ValorSensor { IdentidadeSensor = dose, Valor = s.Item2 } }
        };
    }).ToList()
};

Console.WriteLine("== map: init and resize");
var map = new MapaComponentMaquina();
map.OnInit();
map.OnResize(800, 600);
// The vehicle comes first: the map fits it and the telemetry into the surface together.
var tractor = new IdentidadeDispositivo("tractor-1");
map.AddVehicle(new DispositivoTrabalhando
{
    Identidade = tractor,
    Status = { StatusSensorPosicao = { Posicao = new Position2D(-21.99995, -46.99997), Heading = 0 } }
});
map.CreateVehicleImplement(new Controlador
{
    Identidade = new IdentidadeControlador { IdentidadeDispositivo = tractor },
    ConfiguracaoControlador = { SessaoDeTrabalho = { Deslocamento = 3, Secoes =
    {
        new SecaoDeTrabalho { Deslocamento = -1.5f, Largura = 3, Status = true },
        new SecaoDeTrabalho { Deslocamento = 1.5f, Largura = 3, Status = false }
    } } }
});

map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua
{
    Identidade = sprayer,
    IdentidadeSensor = dose,
    Legenda = new LegendaExample(new Color(0, 0, 1), new Color(1, 0, 0), 0, 100, 4, true),
    Telemetrias = { Telemetria(-22.0, 10, 60), Telemetria(-22.00003, 35, 90) }
});

Console.WriteLine("== map: frame");
map.OnRender(0.016f);

Console.WriteLine("== 3D: init and resize");
var map3D = new Map3D();
map3D.OnInit();
map3D.OnResize(800, 600);
Console.WriteLine("== 3D: frame");
map3D.OnRender(0.016f);
