/*
 * View-model contracts for the dashboard's windows. The main window exposes its active navigation
 * context, preset and recent configuration lists with settable selections, and commands for
 * configuration and data file handling. The graphs window exposes the cache service, its hit and
 * pulse-width buffers and two groups of signal plots. The other contracts cover the palette,
 * expert settings, register, EULA and about windows, and the results and status register ones
 * declare no members.
 */
using TelneVia.Common.Commands;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.Devices.Ltdcx3;
using System.Collections.Generic;
using TelviTia.Data;
using System.Collections.ObjectModel;
using ScottPlot;

namespace TelneVia.LtdcX3Dashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        NavigationContext ActiveContext { get; set; }
        bool ShowTofDetails { get; set; }

        /// <summary>
        /// The selections are settable, while the two lists below are get-only.
        /// </summary>
        string SelectedPresetConfigurationFile { get; set; }
        string SelectedRecentConfigurationFile { get; set; }

        IList<string> PresetConfigurationFiles { get; }
        IList<string> RecentConfigurationFiles { get; }


        DelegateCommand ClearRecentConfigsCommand { get; }
        DelegateCommand<string> LoadConfigCommand { get; }
        DelegateCommand<string> SaveConfigCommand { get; }
        DelegateCommand<string> ChangeStoreDataFileCommand { get; }
        DelegateCommand SetDefaultStoreDataFileCommand { get; }
    }

    public interface IGraphsWindowViewModel
    {
        /// <summary>
        /// Gets the <see cref="IDataCacheService"/>.
        /// </summary>
        IDataCacheService DataCacheService { get; }


        /// <summary>
        /// These two lists have the same element type as IDataCacheService's hit and pulse-width
        /// getters.
        /// </summary>
        IList<SeriesBuffer<double>> HitsDataCacheBuffers { get; }
        IList<SeriesBuffer<double>> PulseWidthDataCacheBuffers { get; }
        IList<PlotBufferType> PlotBufferTypes { get; }
        /// <summary>
        /// Settable collections numbered like the SignalPlot1_ and SignalPlot2_ groups below.
        /// </summary>
        ICollection<SeriesBuffer<double>> PlotBuffers1 { get; set; }
        ICollection<SeriesBuffer<double>> PlotBuffers2 { get; set; }

        /// <summary>
        /// Eight settable ScottPlot signal plots in two groups of four.
        /// </summary>
        PlottableSignal SignalPlot1_1 { get; set; }
        PlottableSignal SignalPlot1_2 { get; set; }
        PlottableSignal SignalPlot1_3 { get; set; }
        PlottableSignal SignalPlot1_4 { get; set; }
        PlottableSignal SignalPlot2_1 { get; set; }
        PlottableSignal SignalPlot2_2 { get; set; }
        PlottableSignal SignalPlot2_3 { get; set; }
        PlottableSignal SignalPlot2_4 { get; set; }

        void StopAll();
    }

    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }

    public interface IExpertSettingsWindowViewModel
    {
        bool IsUnlocked { get; set; }
        bool IsInvalid { get; set; }
    }

    public interface IConfigRegisterWindowViewModel
    {
        #region Properties

        /// <summary>
        /// The three pairs share one type, so each command below takes the pair it acts on as its
        /// argument.
        /// </summary>
        UiRamRegisterPair ConfigRegisterPair { get; set; }
        UiRamRegisterPair AnalogRegisterPair { get; set; }
        UiRamRegisterPair TestRegisterPair { get; set; }

        #endregion

        #region Commands

        DelegateCommand<UiRamRegisterPair> ReadAndTransferCommand { get; }
        DelegateCommand<UiRamRegisterPair> ReloadRamRegistersCommand { get; }
        DelegateCommand<UiRamRegisterPair> WriteAllToRamCommand { get; }

        #endregion
    }

    /// <summary>
    /// View model for the results window; the window binds the device's result register.
    /// </summary>
    public interface IResultsWindowViewModel
    {
    }

    /// <summary>
    /// View model for the status register window; the window binds the device's status register.
    /// </summary>
    public interface IStatusRegisterWindowViewModel
    {
    }

    public interface IEulaWindowViewModel
    {
        string Title { get; }
        DelegateCommand AcceptLicenseCommand { get; }
    }

    public interface IAboutWindowViewModel
    {
        DelegateCommand OpenLicenseAgreementCommand { get; }
        /// <summary>
        /// Unlike the license command, this one takes a string argument.
        /// </summary>
        DelegateCommand<string> OpenWebLinkCommand { get; }
    }
}
