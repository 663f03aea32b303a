/*
 * A sprayer screen model that passes its messaging, dialog, navigation and sync-context services,
 * plus six presenter factories, to the generic sprayer base class and exposes two bindable
 * commands. The constructor builds the back command, which removes this model from the navigation
 * stack. Each command property raises a change notification only when its stored value actually
 * changes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoNenhum;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoNenhum;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer
{
    /// <summary>
    /// The six generic arguments line up, in order, with the six factory parameters of the
    /// constructor.
    /// </summary>
    public class ModeloApresentacaoOpcoesSeletorSprayer : AplicativoSprayer<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia, ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia, ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum, ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoNenhum, ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia3D, ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia3D>
    {
        private ICommand _comandoVoltar;
        private ICommand _btnConfiguracao;

        #region Construtor

        /// <summary>
        /// The base call takes synchronizationContext before navigationController, the reverse of
        /// this constructor's order, so keep both lists in step when adding parameters.
        /// </summary>
        public ModeloApresentacaoOpcoesSeletorSprayer(Bus bus, MessageDialog messageDialog, NavigationController navigationController
          , SynchronizationContext synchronizationContext
          , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia, SessaoDoDispositivo, Void>> fabrica0
          , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia, SessaoDoDispositivo, Void>> fabrica1
          , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum, SessaoDoDispositivo, Void>> fabrica2
        , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoNenhum, SessaoDoDispositivo, Void>> fabrica3
        , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia3D, SessaoDoDispositivo, Void>> fabrica4
        , Factory<PresenterBase<ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia3D, SessaoDoDispositivo, Void>> fabrica5)
           : base(bus, messageDialog, synchronizationContext, navigationController, fabrica0, fabrica1, fabrica2, fabrica3, fabrica4
           , fabrica5)
        {
            // Assigning through the property rather than the field raises the change notification
            // for views already bound.
            ComandoVoltar = new SynchronizedCommand(async () =>
            {
                // Awaiting the pop keeps the command running until navigation has finished
                // removing this instance.
                await navigationController.PopAsync(this).WithSync();
            }, SynchronizationBehavior.Ignore, true);
        }
        #endregion

        public ICommand ComandoVoltar
        {
            get => _comandoVoltar;
            set
            {
                // object.Equals treats two nulls as equal, so assigning null over null, or the
                // same command again, raises no notification.
                if (object.Equals(_comandoVoltar, value))
                {
                    return;
                }

                _comandoVoltar = value;
                OnPropertyChanged("ComandoVoltar");
            }
        }
        public ICommand BtnConfiguracao
        {
            get => _btnConfiguracao;
            set
            {
                // Same rule as ComandoVoltar: an unchanged value returns early without notifying.
                if (object.Equals(_btnConfiguracao, value))
                {
                    return;
                }
                _btnConfiguracao = value;
                OnPropertyChanged("BtnConfiguracao");
            }
        }

    }
}
