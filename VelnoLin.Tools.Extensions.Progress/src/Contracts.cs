using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
    /// <summary>
    /// The state of one running progress, as sent with the progress events.
    /// </summary>
    public interface IProgressToken
    {
        /// <summary>Identifies the progress across its start, progress and end events.</summary>
        Guid Id { get; }

        string Description { get; }

        string LongDescription { get; }

        /// <summary>Percent done, 0 to 100.</summary>
        float ProgressValue { get; }
    }

    /// <summary>
    /// Publishes one progress (start, progress, status, end) as events for the progress display. Disposing it ends a
    /// progress that was started and not ended.
    /// </summary>
    public interface IProgressSequence : IDisposable
    {
        /// <summary>
        /// The detail text of the running progress; setting it while the progress runs publishes it at once.
        /// </summary>
        string LongDescription { get; set; }

        /// <summary>
        /// Starts the progress. The value range is <paramref name="determine"/> (minimum) to <paramref name="work"/>
        /// (maximum), starting at <paramref name="measure"/>; without a maximum above the minimum the values are percent.
        /// </summary>
        void PublishStart(string description, float determine = 0, float measure = 0, float work = 0);

        void PublishStart(string description, string longDescription, float minimumValue = 0, float currentValue = 0, float maximumValue = 0);

        /// <summary>Sets the current value (in the range given at start).</summary>
        void PublishProgress(float value);

        void PublishStatus(string longDescription, float value);

        void PublishStatus(float value);

        void PublishEnd();

        void PublishEnd(float value);
    }

    /// <summary>A progress started.</summary>
    public class ProgressStartEvent : OwsCompositePresentationEvent<IProgressToken>
    {
    }

    /// <summary>A progress changed its value or status.</summary>
    public class ProgressEvent : OwsCompositePresentationEvent<IProgressToken>
    {
    }

    /// <summary>A progress ended.</summary>
    public class ProgressEndEvent : OwsCompositePresentationEvent<IProgressToken>
    {
    }
}
