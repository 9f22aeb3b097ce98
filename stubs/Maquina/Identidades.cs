// Stand-in for the Solribex.Maquina message contracts: the identities. Data only; each identity is a
// dictionary key compared by value (null-safe) and shown by its value.
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;

namespace Solribex.Maquina.Mensagens
{
    public abstract class Identidade
    {
        protected Identidade(string valor)
        {
            Valor = valor;
        }

        public string Valor { get; }

        public override bool Equals(object obj) => obj is Identidade other && other.GetType() == GetType() && other.Valor == Valor;

        public override int GetHashCode() => Valor?.GetHashCode() ?? 0;

        public override string ToString() => Valor;

        public static bool operator ==(Identidade a, Identidade b) => Equals(a, b);

        public static bool operator !=(Identidade a, Identidade b) => !Equals(a, b);
    }

    /// <summary>Identity of one telemetry: the device that was applying.</summary>
    public class IdentidadeTelemetria
    {
        public IdentidadeDispositivoAplicando IdentidadeDispositivoAplicando { get; set; }
    }

    /// <summary>Identity of a controller: the device it is mounted on.</summary>
    public class IdentidadeControlador
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; set; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados
{
    public class IdentidadeDispositivoAplicando : Identidade
    {
        public IdentidadeDispositivoAplicando(string valor) : base(valor) { }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados
{
    public class IdentidadeDispositivo : Identidade
    {
        public IdentidadeDispositivo(string valor) : base(valor) { }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados
{
    public class IdentidadeSensor : Identidade
    {
        public IdentidadeSensor(string valor) : base(valor) { }
    }

    public class ValorSensor
    {
        public IdentidadeSensor IdentidadeSensor { get; set; }
        public float Valor { get; set; }
    }
}
