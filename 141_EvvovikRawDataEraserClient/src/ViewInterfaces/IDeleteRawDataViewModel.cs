/*
 * Defines the bindable contract for deleting raw data: the deletion frequency, error and info
 * texts and a modified flag, plus calls to load, save, validate and reset settings and to delete
 * one category's data at once.
 */
using System;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Services.Common.Contracts;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
    /// <summary>
    /// Joins the generic view-model contract over its model with settings-cache access and change
    /// notification, so bound views can pick up property updates.
    /// </summary>
    public interface IDeleteRawDataViewModel : IViewModel<IDeleteRawDataModel>, ISettingsCacheHolder, INotifyPropertyChanged
    {
        DeletionInterval Frequency { get; set; }

        string GlobalErrorString { get; set; }

        string GlobalInfoString { get; set; }

        bool IsModified { get; }

        string Error { get; }

        string RepeatTimeError { get; set; }

        void LoadConfiguration();

        void SaveConfiguration();

        void DeleteRawDataNow(Guid categoryGuid);

        void ValidateAndUpdate();

        void ResetValues();
    }
}
