using System;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace VelnoLin.Tools.Extensions.Progress
{
    /// <summary>
    /// <see cref="IProgressSequence"/> that publishes <see cref="ProgressStartEvent"/>, <see cref="ProgressEvent"/> and
    /// <see cref="ProgressEndEvent"/> through the event aggregator.
    /// </summary>
    public class ProgressSequence : IProgressSequence
    {
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// _sync guards _token, _minimum and _maximum. Every event is published after the lock is
        /// released, so subscriber code never runs while _sync is held.
        /// </summary>
        private readonly object _sync = new object();
        private ProgressToken _token;
        private float _minimum;
        private float _maximum;

        public ProgressSequence(IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        public bool IsRunning
        {
            get
            {
                lock (_sync)
                {
                    return _token != null;
                }
            }
        }

        public string LongDescription
        {
            get
            {
                lock (_sync)
                {
                    return _token?.LongDescription;
                }
            }
            set
            {
                ProgressToken copy;
                lock (_sync)
                {
                    // Without a running progress there is nothing to describe.
                    if (_token == null)
                    {
                        return;
                    }

                    _token.LongDescription = value;
                    // The copy is taken under the lock, so subscribers get a snapshot that later
                    // updates cannot change.
                    copy = _token.Copy();
                }

                _eventAggregator.GetEvent<ProgressEvent>().Publish(copy);
            }
        }

        public void PublishStart(string description, float determine = 0, float measure = 0, float work = 0)
        {
            // Forwards determine, measure and work as the minimum, current and maximum value, with
            // no long description.
            PublishStart(description, null, determine, measure, work);
        }

        public void PublishStart(string description, string longDescription, float minimumValue = 0, float currentValue = 0, float maximumValue = 0)
        {
            // A sequence started again ends its previous progress first, so the display does not keep it open.
            if (IsRunning)
            {
                End(null);
            }

            ProgressToken token;
            lock (_sync)
            {
                _minimum = minimumValue;
                // A maximum that is not above the minimum gets a range of 100 instead, which keeps
                // ToPercent from dividing by zero. For example, minimum 0 and maximum 0 give the
                // range 0..100.
                _maximum = maximumValue > minimumValue ? maximumValue : minimumValue + 100f;
                // Each start gets a new Id, so the events of one run share an Id that differs from
                // earlier runs.
                token = _token = new ProgressToken(Guid.NewGuid(), description, longDescription, ToPercent(currentValue));
            }

            _eventAggregator.GetEvent<ProgressStartEvent>().Publish(token.Copy());
        }

        public void PublishProgress(float value)
        {
            Update(null, value);
        }

        public void PublishStatus(string longDescription, float value)
        {
            Update(longDescription, value);
        }

        public void PublishStatus(float value)
        {
            Update(null, value);
        }

        public void PublishEnd()
        {
            End(null);
        }

        public void PublishEnd(float value)
        {
            End(value);
        }

        public void Dispose()
        {
            if (IsRunning)
            {
                // Disposing a running sequence ends it at 100 percent; disposing an idle one does
                // nothing.
                End(null);
            }
        }

        private void Update(string longDescription, float value)
        {
            ProgressToken copy;
            lock (_sync)
            {
                // Progress before PublishStart or after the end throws rather than being dropped.
                var token = _token ?? throw new InvalidOperationException("The progress was not started.");
                token.ProgressValue = ToPercent(value);
                if (longDescription != null)
                {
                    token.LongDescription = longDescription;
                }

                copy = token.Copy();
            }

            _eventAggregator.GetEvent<ProgressEvent>().Publish(copy);
        }

        private void End(float? value)
        {
            ProgressToken token;
            lock (_sync)
            {
                token = _token ?? throw new InvalidOperationException("The progress was not started.");
                // Clearing the token under the lock makes IsRunning false before the end event
                // goes out. The detached token is published without a copy because nothing here
                // changes it afterwards.
                _token = null;
                // Ending without a value always reports 100 percent.
                token.ProgressValue = value.HasValue ? ToPercent(value.Value) : 100f;
            }

            _eventAggregator.GetEvent<ProgressEndEvent>().Publish(token);
        }

        private float ToPercent(float value)
        {
            // With range 10..30, value 20 gives 50. Value 40 gives 150, which is clamped to 100,
            // and value 5 gives 0.
            var percent = (value - _minimum) / (_maximum - _minimum) * 100f;
            return Math.Max(0f, Math.Min(100f, percent));
        }

        private sealed class ProgressToken : IProgressToken
        {
            public ProgressToken(Guid id, string description, string longDescription, float progressValue)
            {
                Id = id;
                Description = description;
                LongDescription = longDescription;
                ProgressValue = progressValue;
            }

            public Guid Id { get; }

            public string Description { get; }

            public string LongDescription { get; set; }

            public float ProgressValue { get; set; }

            public ProgressToken Copy()
            {
                return new ProgressToken(Id, Description, LongDescription, ProgressValue);
            }
        }
    }
}
