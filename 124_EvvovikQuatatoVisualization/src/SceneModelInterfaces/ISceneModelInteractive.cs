/*
 * Selectable, disposable scene model that can be shown, selected, activated or deactivated. It
 * signals through events when an interaction ends or is cancelled.
 */
using System;

namespace Evvovik.Quatato.Visualization.SceneModelInterfaces
{
    public interface ISceneModelInteractive : ISelectable,IDisposable
    {
        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        Scene Scene { get; }

        void StartInteraction();

        void Finish();

        event EventHandler InteractionFinished;

        event EventHandler InteractionCancelled;

        void Activate();

        void Deactivate();
    }
}
