/*
 * Fills and updates the patient card's displayed values and its related-media list.
 * InitializeAsync first awaits the card's stored initialization task, then sets each field from
 * the current patient, with null when there is no patient. UpdateRelatedMediaAsync removes
 * matching media items on the dispatcher thread through Dispatch. ReloadRelatedMedia starts
 * background preview reloads for matching items.
 */
using System.Resources;
using Microsoft.Win32;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Presentation.Common.Progress;

namespace Evvovik.PatientManagement.ViewModel;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Contracts.Logging;
using VelnoLin.Presentation.Common.Commanding;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.Controls.Commanding;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.ListExtension;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.ViewModel.Commands;
using Evvovik.Sidexis.Business.Common.Protection;
using Evvovik.Sidexis.Presentation.Common.Contracts.Settings;

/// <summary>
/// Provides a view model for a patient card, encapsulating patient data and related commands for user interaction.
/// </summary>
public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
{
    ///<inheritdoc/>
    public async Task InitializeAsync(CancellationToken cancellationToken = default)
    {
        // ReSharper disable once MethodSupportsCancellation -> Patient card shouldn't cancel the active module transition.
        await _initializationTask
            .ConfigureAwait(false);

        // Initialize at least the 'available' data within the card. We are not awaiting this...
        LastName.Value = Task.FromResult(patient?.LastName);
        FirstName.Value = Task.FromResult(patient?.FirstName);
        CardID.Value = Task.FromResult(patient?.CardId);
        // Dates become strings through Utilities.ConvertToString, and every value is wrapped as an
        // already completed task so the card shows it at once.
        BirthDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.BirthDate));
        BirthPlace.Value = Task.FromResult(patient?.BirthPlace);
        InsuranceNumber.Value = Task.FromResult(patient?.InsuranceNumber);
        EntryDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.EntryDate));
        LatestMediaDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.LatestMediaDate));
        Gender.Value = Task.FromResult(patient?.Gender ?? default);

        // The attending doctor comes from an asynchronous lookup passed to
        // Utilities.ExecuteProtectedAsync with the logger and method name; the resulting task is
        // assigned, not awaited.
        AttendingDoctor.Value = Utilities.ExecuteProtectedAsync(() => patient?.TryGetAttendingDoctorAsync(cancellationToken), _logger, nameof(IPatientModel.TryGetAttendingDoctorAsync));
    }

    ///<inheritdoc/>
    public async Task UpdateRelatedMediaAsync(IEnumerable<Guid> mediaGuids)
    {
        // Returns early when RelatedMedia or its MediaItems is null; otherwise binds the
        // collection as itemsCollection.
        if (RelatedMedia is not { MediaItems: {} itemsCollection })
            return;

        // ToArray takes a snapshot before anything is removed, so removal never runs against the
        // live query. For example, with mediaGuids {A} and items A, B, A, both A items are
        // removed.
        var removedItems = itemsCollection
            .Where(item => mediaGuids.Contains(item.Media.Info.Guid))
            .ToArray();

        // Removal goes through Dispatch so the collection is only changed on the dispatcher's
        // thread.
        Dispatch(() =>
        {
            for (var i = 0; i < removedItems.Length; i++)
            {
                var removedItem = removedItems[i];
                itemsCollection.Remove(removedItem);
            }
        });
    }

    ///<inheritdoc/>
    public void ReloadRelatedMedia(Guid mediaGuid, string previewImagePath)
    {
        if (RelatedMedia?.MediaItems is null)
            return;

        // This query is lazy and is evaluated by the foreach below.
        var mediaItems = RelatedMedia.MediaItems.Where(item => item.Media.Info.Guid == mediaGuid);
        // Each matching item gets its own discarded background task, which runs its reload through
        // _updateRelatedMediaOperation with the token it supplies.
        foreach (var changedItem in mediaItems)
            _ = Task.Run(() => _updateRelatedMediaOperation.ExecuteAsync(ct => changedItem.ReloadPreviewImageAsync(previewImagePath, ct)));
    }

    private static async void Dispatch(Action action)
    {
        // Off the dispatcher thread, the action is queued with InvokeAsync; on it, the action runs
        // at once. Because the method is async void, callers never wait for the queued action.
        if (Application.Current.Dispatcher.Thread != Thread.CurrentThread)
        {
            if (Application.Current.Dispatcher != null)
                await Application.Current.Dispatcher.InvokeAsync(action);
        }
        else action();
    }
}
