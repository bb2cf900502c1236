/*
 * Lets an object raise a selection request and be marked as selected.
 */
using System;

namespace Evvovik.Quatato.Visualization.SceneModelInterfaces
{
    public interface ISelectable
    {
        event Action SelectionRequest;

        void SetSelected();
    }
}
