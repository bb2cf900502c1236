/*
 * Raises OnTemplateApplied right after the base ContentPresenter applies its template; the empty
 * default delegate lets it fire with no subscribers.
 */
namespace Evvovik.Presentation.VolumeAdjustment
{
    using System;
    using System.Windows.Controls;

    public class ContentPresenterExtended : ContentPresenter
    {
        public event Action OnTemplateApplied = delegate { };

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OnTemplateApplied();
        }
    }
}
