// Stand-in for the host terminal's stored data: fills the store from a small JSON file; not this project's code.
using System.Text.Json;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>
        /// Fills the store from JSON: device serial number and language, operator, vehicle, client, stored
        /// sprayer configuration, GPS antenna, and jobs with their alarms, work sessions (indicators by name) and
        /// telemetry sections (points as [latitude, longitude], sensor values by name); the README
        /// shows the format.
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
            if (raiz.TryGetProperty("cliente", out var cliente))
            {
                Clientes.Add(new Cliente(Guid.NewGuid(), cliente.GetString()!));
                Sessao!.Configuracao.IdentidadeCliente = Clientes[^1].Identidade;
            }
            if (raiz.TryGetProperty("configuracao", out var configuracao))
                DispositivoAplicativoSprayer = new() { ConfiguracaoPadrao = new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Sprayer, configuracao.GetUInt16()) };
            if (raiz.TryGetProperty("antena", out var antena))
                AplicativoSolribex = new() { TipoAntena = antena.GetString() };
            if (!raiz.TryGetProperty("trabalhos", out var trabalhos))
                return;
            foreach (var item in trabalhos.EnumerateArray())
            {
                var trabalho = CriarTrabalho(item.GetProperty("nome").GetString()!);
                if (item.TryGetProperty("selecionado", out var selecionado) && selecionado.GetBoolean())
                    Sessao!.Comando.IdentidadeTrabalho = trabalho.Identidade;
                foreach (var alarme in Itens(item, "alarmes"))
                {
                    RegistrarAlarme(trabalho.Identidade, new IdentidadeAlarme(Aplicacao(alarme), alarme.GetProperty("alarme").GetUInt16()),
                        alarme.GetProperty("quando").GetDateTime(), alarme.TryGetProperty("resumido", out var resumido) && resumido.GetBoolean());
                }
                foreach (var sessao in Itens(item, "sessoes"))
                {
                    var indicadores = sessao.GetProperty("indicadores").EnumerateObject().Select(p => new ValorIndicador(new IdentidadeIndicador(p.Name), p.Value.GetSingle()));
                    SessoesDeTrabalho.Add(new SessaoDeTrabalho(new IdentidadeTrabalhoPorAplicacao(trabalho.Identidade, Aplicacao(sessao)), new ColecaoValorIndicador([.. indicadores])));
                }
                foreach (var telemetria in Itens(item, "telemetria"))
                {
                    var aplicacao = Aplicacao(telemetria);
                    var fabrica = aplicacao == IdentidadeTipoAplicacao.Veiculo ? typeof(FabricaIdentidadeSensorVeiculo) : typeof(FabricaIdentidadeSensorPulverizacao);
                    var secoes = Itens(telemetria, "secoes").Select(secao => new SecaoTelemetriaContinuaGeometria(
                        new GeoPolygon2D([.. Itens(secao, "pontos").Select(p => new Position2D(new ArcDegree(p[0].GetDouble()), new ArcDegree(p[1].GetDouble())))]),
                        new ColecaoValorSensor([.. secao.GetProperty("sensores").EnumerateObject().Select(p =>
                            new ValorSensor((IdentidadeSensor)fabrica.GetProperty(p.Name)!.GetValue(null)!, p.Value.GetSingle()))])));
                    TelemetriasContinua.Add(new TelemetriaContinuaGeometria(new IdentidadeTrabalhoPorAplicacao(trabalho.Identidade, aplicacao), [.. secoes]));
                }
            }
        }
    

        private static IEnumerable<JsonElement> Itens(JsonElement elemento, string nome)
            => elemento.TryGetProperty(nome, out var itens) ? itens.EnumerateArray() : [];

        private static IdentidadeTipoAplicacao Aplicacao(JsonElement elemento)
            => elemento.GetProperty("aplicacao").GetString() == "Veiculo" ? IdentidadeTipoAplicacao.Veiculo : IdentidadeTipoAplicacao.Pulverizacao;
    }
}
