// Stand-in for the host terminal's device, operator, vehicle and application services; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        public string NumeroSerie { get; set; } = "SPR-0001";

        public TipoLinguagem.Tipo Linguagem { get; set; } = TipoLinguagem.Tipo.PortugueseBrazilian;

        public List<Operador> Operadores { get; } = [];

        public List<Veiculo> Veiculos { get; } = [];

        /// <summary>The device's sprayer record; null until first asked for.</summary>
        public DispositivoAplicativo<ParametrosAplicativoSprayer>? DispositivoAplicativoSprayer { get; set; }

        /// <summary>The sprayer's configurations and their names, by configuration number.</summary>
        public Dictionary<ushort, string> ConfiguracoesSprayer { get; } = new()
        {
            [1] = "Ponte H guia", [2] = "Transistor guia", [3] = "Transistor sem veículo",
            [4] = "Transistor guia 3D", [5] = "Ponte H guia 3D", [6] = "Ponte H sem veículo",
        };
    }

    public class ServicoInicio : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            var bus = host.Bus;
            bus.Handle<ObterNumeroSerieDoDispositivo, Result<NumeroSerieDoDispositivo, AvisosDispositivo>>(_ =>
                Result<NumeroSerieDoDispositivo, AvisosDispositivo>.Sucesso(new(armazem.NumeroSerie)));
            bus.Handle<ObterDispositivo, Result<Dispositivo, AvisosDispositivo>>(m =>
                m.Identidade == armazem.Dispositivo
                    ? Result<Dispositivo, AvisosDispositivo>.Sucesso(new(armazem.Dispositivo, new(armazem.NumeroSerie), new(armazem.Linguagem)))
                    : Result<Dispositivo, AvisosDispositivo>.Falha(AvisosDispositivo.DispositivoNaoEncontrado));
            bus.Handle<ObterOperador, Result<Operador, AvisosOperador>>(m =>
                armazem.Operadores.FirstOrDefault(o => o.Identidade == m.IdentidadeOperador) is { } operador
                    ? Result<Operador, AvisosOperador>.Sucesso(operador)
                    : Result<Operador, AvisosOperador>.Falha(AvisosOperador.OperadorNaoEncontrado));
            bus.Handle<ObterVeiculo, Result<Veiculo, AvisosVeiculo>>(m =>
                armazem.Veiculos.FirstOrDefault(v => v.Identidade == m.IdentidadeVeiculo) is { } veiculo
                    ? Result<Veiculo, AvisosVeiculo>.Sucesso(veiculo)
                    : Result<Veiculo, AvisosVeiculo>.Falha(AvisosVeiculo.VeiculoNaoEncontrado));
            bus.Handle<ObterOuInicializarDispositivoAplicativoSprayer, Result<DispositivoAplicativo<ParametrosAplicativoSprayer>, AvisosDispositivoAplicativo>>(_ =>
            {
                armazem.DispositivoAplicativoSprayer ??= new();
                var copia = new DispositivoAplicativo<ParametrosAplicativoSprayer> { ConfiguracaoPadrao = armazem.DispositivoAplicativoSprayer.ConfiguracaoPadrao };
                return Result<DispositivoAplicativo<ParametrosAplicativoSprayer>, AvisosDispositivoAplicativo>.Sucesso(copia);
            });
            bus.Handle<AlterarDispositivoAplicativoSprayer, AvisosDispositivoAplicativo>(m =>
            {
                armazem.DispositivoAplicativoSprayer = new() { ConfiguracaoPadrao = m.DispositivoAplicativo.ConfiguracaoPadrao };
                return AvisosDispositivoAplicativo.Nulo;
            });
            bus.Handle<ObterConfiguracaoAplicativo, Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>>(m =>
                m.Identidade.IdentidadeAplicativo == FabricaIdentidadeAplicativo.Sprayer && armazem.ConfiguracoesSprayer.TryGetValue(m.Identidade.Valor, out var nome)
                    ? Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>.Sucesso(new(m.Identidade, nome))
                    : Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>.Falha(AvisosConfiguracaoAplicativo.ConfiguracaoNaoEncontrada));
        }
    }
}
