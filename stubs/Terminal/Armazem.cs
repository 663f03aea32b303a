// Stand-in for the host terminal's data services: one in-memory store; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Terminal
{
    /// <summary>
    /// What the terminal has stored: its device and open session, and (in the other parts of this
    /// class) the records that the data services keep. Queries read it, commands change it.
    /// </summary>
    public partial class Armazem
    {
        public Armazem()
        {
            Dispositivo = new IdentidadeDispositivo("SPR-0001");
            Sessao = new SessaoDoDispositivo(new IdentidadeSessaoDoDispositivo(Dispositivo, Guid.NewGuid()));
        }

        /// <summary>The bus through which the store publishes its events.</summary>
        public Bus Bus { get; set; } = new();

        public IdentidadeDispositivo Dispositivo { get; set; }

        /// <summary>The device's open session; null when it is closed.</summary>
        public SessaoDoDispositivo? Sessao { get; set; }
    }
}
