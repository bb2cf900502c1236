using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Measurement;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Path length along the control points in order, scaled by a mapping factor and shown with a
    /// unit.
    /// </summary>
    public class DistanceMeasurement : PointBasedMeasurement
    {
        #region Fields

        private double _mappingFactor;
        private string _unitText;

        #endregion

        #region Events

        private EventHandler _lengthChangedEventHandler;

        public event EventHandler LengthChangedEvent
        {
            add
            {
                EventHandler oldHandler = _lengthChangedEventHandler;
                EventHandler assumedHandler;

                // Thread-safe event registration
                do
                {
                    // Remembers the value the swap expects; the exchange returns the current
                    // field, which is retried if another thread changed it.
                    assumedHandler = oldHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _lengthChangedEventHandler, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler);
            }
            remove
            {
                EventHandler oldHandler = _lengthChangedEventHandler;
                EventHandler assumedHandler;

                // Thread-safe event deregistration
                do
                {
                    // The result of each failed swap is reused as the next expected value instead
                    // of rereading the field.
                    assumedHandler = oldHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _lengthChangedEventHandler, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler);
            }
        }

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceMeasurement"/> class.
        /// </summary>
        /// <param name="maxControlPoints">The maximum number of points the measurement can have.</param>
        public DistanceMeasurement(int maxControlPoints)
            : base(maxControlPoints)
        {
            // A factor of 1 and no unit show the raw model length until UpdateUnit is called.
            _mappingFactor = 1;
            _unitText = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceMeasurement"/> class.
        /// </summary>
        /// <param name="firstPoint">The first point.</param>
        public DistanceMeasurement(Point3D firstPoint)
            : base(2, firstPoint)
        {
            _mappingFactor = 1;
            _unitText = string.Empty;

            ControlPoints.ForEach(RegisterControlPointChanged);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceMeasurement"/> class.
        /// </summary>
        /// <param name="maxControlPoints">The maximum number of points the measurement can have.</param>
        /// <param name="initialPositions">The initial positions.</param>
        public DistanceMeasurement(int maxControlPoints, IEnumerable<Point3D> initialPositions)
            : base(maxControlPoints, initialPositions)
        {
            _mappingFactor = 1;
            _unitText = string.Empty;

            // Points passed in through the base constructor get their handlers here, since
            // AfterInsert handled only later inserts; a new event subscriber is not yet present,
            // so no LengthChangedEvent fires for them.
            ControlPoints.ForEach(RegisterControlPointChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public double Length
        {
            get
            {
                double length = 0;

                // Sums consecutive segments, not the straight distance from first to last point;
                // e.g. (0,0,0), (3,0,0), (3,4,0) gives 3 + 4 = 7. With zero or one point the loop
                // does not run and the result is 0.
                for (int i = 0; i < ControlPoints.Count - 1; i++)
                {
                    Vector3D direction = ControlPoints[i + 1].Position - ControlPoints[i].Position;

                    length = length + direction.Length;
                }
                return length;
            }
        }

        /// <summary>
        /// Contains the length, mapping factor and unit.
        /// </summary>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public override string MeasurementText
        {
            get
            {
                // Scaled only for display; Length always stays in model units. E.g. length 12.5
                // and factor 0.1 give "1.25 mm" for unit "mm".
                double mappedLength = Length * _mappingFactor;

                // With an empty unit the text still ends with the separating space.
                return mappedLength.ToString("F2") + " " + _unitText;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates the UnitText.
        /// </summary>
        /// <param name="mappingFactor">The mapping factor.</param>
        /// <param name="unitText">The unit text.</param>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public void UpdateUnit(double mappingFactor, string unitText)
        {
            // Raises no LengthChangedEvent, so a listener showing MeasurementText will not see the
            // new unit until a point changes.
            _mappingFactor = mappingFactor;
            _unitText = unitText;
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Next to the base class function for insertion, the function registers 
        /// the property changed events of the points and calls <see cref="RaiseLengthChangedEvent"/>.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="controlPoint">The ControlPoint.</param>
        protected override void AfterInsert(int index, ControlPoint controlPoint)
        {
            // Every inserted point gets a handler, so moving any point raises LengthChangedEvent.
            controlPoint.PropertyChanged += OnControlPointPropertyChanged;
            RaiseLengthChangedEvent();
        }

        /// <summary>
        /// Next to the base class function for removing point, the function unregisters 
        /// the property changed events of the point and calls <see cref="RaiseLengthChangedEvent"/>.
        /// </summary>
        /// <param name="controlPoint">The ControlPoint.</param>
        protected override void AfterRemoveAt(ControlPoint controlPoint)
        {
            // Removing the handler keeps a removed point from raising length changes for this
            // measurement.
            controlPoint.PropertyChanged -= OnControlPointPropertyChanged;
            RaiseLengthChangedEvent();
        }

        #endregion

        #region Private Members

        private void OnControlPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseLengthChangedEvent();
        }

        private void RaiseLengthChangedEvent()
        {
            _lengthChangedEventHandler?.Invoke(this, EventArgs.Empty);
        }

        private void RegisterControlPointChanged(ControlPoint cp)
        {
            cp.PropertyChanged += OnControlPointPropertyChanged;
        }

        #endregion
    }
}
