/*
 * Pairs a Signal method for reporting template edits with a Modified event for listeners.
 */
using System;

namespace Evvovik.Exposure.Client
{
    public interface ITemplateEditorInformant
    {
        event EventHandler Modified;

        void Signal(object sender);
    }
}
