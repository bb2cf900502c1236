using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Domain.Properties;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Angle at the middle of three control points; raises AngleChangedEvent on every insert,
    /// removal or point property change.
    /// </summary>
    public class AngleMeasurement : PointBasedMeasurement
    {
        #region Events

        private EventHandler _angleChangedEventHandler;

        public event EventHandler AngleChangedEvent
        {
            add
            {
                EventHandler handler;
                EventHandler oldHandler;

                // Thread-safe addition
                do
                {
                    // Retries until no other thread replaced the handler between the read and the
                    // swap, so no concurrent subscription is lost.
                    oldHandler = _angleChangedEventHandler;
                    handler = (EventHandler)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref _angleChangedEventHandler, handler, oldHandler) != oldHandler);
            }

            remove
            {
                EventHandler handler;
                EventHandler oldHandler;

                // Thread-safe removal
                do
                {
                    // Same compare-and-swap loop as add; removing a handler that is absent leaves
                    // the list unchanged.
                    oldHandler = _angleChangedEventHandler;
                    handler = (EventHandler)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref _angleChangedEventHandler, handler, oldHandler) != oldHandler);
            }
        }

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleMeasurement"/> class.
        /// </summary>
        public AngleMeasurement()
            : base(3)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleMeasurement"/> class.
        /// </summary>
        /// <param name="firstPoint">The first point.</param>
        /// <param name="secondPoint">The second point.</param>
        /// <param name="thirdPoint">The third point.</param>
        public AngleMeasurement(Point3D firstPoint, Point3D secondPoint, Point3D thirdPoint)
            : base(3)
        {
            // Inserted one at a time, so AfterInsert runs and raises AngleChangedEvent three times
            // during construction.
            Insert(0, firstPoint);
            Insert(1, secondPoint);
            Insert(2, thirdPoint);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The angle between the first to the second control point.
        /// After that to the third control point.
        /// The angle is measured from point one to three
        /// and stored in degree.
        /// </summary>
        /// <value>The angle.</value>
        public double Angle
        {
            get
            {
                if (ControlPoints.Count >= 3)
                {
                    // Both vectors start at the second point, so it is the vertex; e.g. (1,0,0),
                    // (0,0,0), (0,1,0) gives 90.
                    Vector3D vector = ControlPoints[0].Position - ControlPoints[1].Position;
                    Vector3D vector_2 = ControlPoints[2].Position - ControlPoints[1].Position;

                    // AngleBetween returns degrees in 0 to 180, so the result carries no direction
                    // between the arms.
                    return Vector3D.AngleBetween(vector, vector_2);
                }
                // Fewer than three points give 0, which matches a real zero angle; check
                // CanBeFinished to tell them apart.
                return default(double);
            }
        }

        /// <summary>
        /// Contains the scaling factor and unit string.
        /// </summary>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public override string MeasurementText
        {
            get
            {
                // Checked here so an incomplete measurement shows a hint instead of "0.00°".
                if(ControlPoints.Count > 2)
                {
                    double angle = Angle;

                    // Two decimals in the current culture plus a degree sign, e.g. 45.5 shows as
                    // "45.50°".
                    return angle.ToString("F2") + "\u00b0";
                }
                return MeasurementResources.MorePointsRequired;
            }
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Next to the base class function for insertion, the function registers
        /// the property changed events of the points and calls <see cref="RaiseAngleChangedEvent"/>.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="controlPoint">The ControlPoint.</param>
        protected override void AfterInsert(int index, ControlPoint controlPoint)
        {
            // Every point gets a handler, so a later position change raises AngleChangedEvent;
            // AfterRemoveAt must detach it again.
            controlPoint.PropertyChanged += OnControlPointPropertyChanged;
            RaiseAngleChangedEvent();
        }

        /// <summary>
        /// Next to the base class function for removing point, the function unregisters
        /// the property changed events of the point and calls <see cref="RaiseAngleChangedEvent"/>.
        /// </summary>
        /// <param name="controlPoint">The ControlPoint.</param>
        protected override void AfterRemoveAt(ControlPoint controlPoint)
        {
            // Detaching keeps a removed point from raising events for this measurement.
            controlPoint.PropertyChanged -= OnControlPointPropertyChanged;
            RaiseAngleChangedEvent();
        }

        #endregion

        #region Private Members

        private void OnControlPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAngleChangedEvent();
        }

        private void RaiseAngleChangedEvent()
        {
            _angleChangedEventHandler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// When more than 2 points equivalent
        /// the measurement can be set to finished.
        /// </summary>
        /// <value>
        /// <c>true</c> if it can be set to finished; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeFinished => Count >= 3;
    }
}
