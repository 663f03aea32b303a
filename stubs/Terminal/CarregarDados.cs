// Stand-in for the host terminal's stored data: fills the store from a small JSON file; not this project's code.
using System.Text.Json;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>
        /// Fills the store from JSON: device serial number and language, operator, vehicle, stored
        /// sprayer configuration, and jobs with their alarms (see the README for the format).
        /// </summary>
        public void Carregar(string json)
        {
            using var documento = JsonDocument.Parse(json);
            var raiz = documento.RootElement;
            if (raiz.TryGetProperty("numeroSerie", out var serie))
                NumeroSerie = serie.GetString()!;
            if (raiz.TryGetProperty("linguagem", out var linguagem))
                Linguagem = Enum.Parse<TipoLinguagem.Tipo>(linguagem.GetString()!);
            if (raiz.TryGetProperty("operador", out var operador))
            {
                Operadores.Add(new Operador(Guid.NewGuid(), operador.GetString()!));
                Sessao!.Comando.IdentidadeOperador = Operadores[^1].Identidade;
            }
            if (raiz.TryGetProperty("veiculo", out var veiculo))
            {
                Veiculos.Add(new Veiculo(Guid.NewGuid(), veiculo.GetString()!));
                Sessao!.Comando.IdentidadeVeiculo = Veiculos[^1].Identidade;
            }
            if (raiz.TryGetProperty("configuracao", out var configuracao))
                DispositivoAplicativoSprayer = new() { ConfiguracaoPadrao = new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Sprayer, configuracao.GetUInt16()) };
            if (!raiz.TryGetProperty("trabalhos", out var trabalhos))
                return;
            foreach (var item in trabalhos.EnumerateArray())
            {
                var trabalho = CriarTrabalho(item.GetProperty("nome").GetString()!);
                if (item.TryGetProperty("selecionado", out var selecionado) && selecionado.GetBoolean())
                    Sessao!.Comando.IdentidadeTrabalho = trabalho.Identidade;
                foreach (var alarme in item.TryGetProperty("alarmes", out var alarmes) ? alarmes.EnumerateArray() : default)
                {
                    var aplicacao = alarme.GetProperty("aplicacao").GetString() == "Veiculo" ? IdentidadeTipoAplicacao.Veiculo : IdentidadeTipoAplicacao.Pulverizacao;
                    RegistrarAlarme(trabalho.Identidade, new IdentidadeAlarme(aplicacao, alarme.GetProperty("alarme").GetUInt16()),
                        alarme.GetProperty("quando").GetDateTime(), alarme.TryGetProperty("resumido", out var resumido) && resumido.GetBoolean());
                }
            }
        }
    }
}
