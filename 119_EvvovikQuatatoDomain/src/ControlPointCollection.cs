/*
 * Extends the read-only control point list with add, insert, remove and clear. Each operation runs
 * protected virtual hooks in a fixed order around the change to the underlying list. Add and
 * insert raise an added event, and a removal raises a removed event. Both events are held in weak
 * multicast delegates, with custom accessors that combine or remove handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Weak;

namespace Evvovik.Quatato.Domain
{
    public class ControlPointCollection : ReadOnlyControlPointCollection
    {
        private OwsWeakMulticastDelegate _controlPointAddedEvent;
        private OwsWeakMulticastDelegate _controlPointRemovedEvent;

        public ControlPointCollection() : base(new List<Point3D>())
        {
        }

        public ControlPointCollection(Point3D initialPosition) : base(new[] { initialPosition })
        {
        }

        public ControlPointCollection(IEnumerable<Point3D> positions) : base(positions)
        {
        }

        /// <summary>
        /// Handlers receive the new ControlPoint together with the index it was inserted at.
        /// </summary>
        public event EventHandler<ControlPointEventArgs> ControlPointAddedEvent
        {
            add => _controlPointAddedEvent = OwsWeakMulticastDelegate.CombineUnique(_controlPointAddedEvent, value);
            remove => _controlPointAddedEvent = OwsWeakMulticastDelegate.Remove(_controlPointAddedEvent, value);
        }

        /// <summary>
        /// RemoveAt invokes these handlers with ControlPointEventArgs, but
        /// RaiseControlPointRemovedEvent invokes them with EventArgs.Empty, so handlers should not
        /// assume either argument type.
        /// </summary>
        public event EventHandler ControlPointRemovedEvent
        {
            add => _controlPointRemovedEvent = OwsWeakMulticastDelegate.CombineUnique(_controlPointRemovedEvent, value);
            remove => _controlPointRemovedEvent = OwsWeakMulticastDelegate.Remove(_controlPointRemovedEvent, value);
        }

        public void Add(Point3D point)
        {
            // Inserting at Count appends the point, so on an empty collection it lands at index 0.
            Insert(Count, point);
        }

        public void Insert(int index, Point3D point)
        {
            // BeforeInsert runs before the index is checked, so it still runs even when
            // List.Insert then throws ArgumentOutOfRangeException for an index below 0 or above
            // Count.
            BeforeInsert(index, point);
            var controlPoint = new ControlPoint(point);
            ControlPoints.Insert(index, controlPoint);
            AfterInsert(index, controlPoint);

            // The delegate is copied to a local first, so the value tested for null is the same
            // one that gets invoked.
            var evnt = _controlPointAddedEvent;
            if (evnt == null) return;

            var args = new ControlPointEventArgs(controlPoint, index);
            evnt.InvokeSafe(this, args);
        }

        public void RaiseControlPointRemovedEvent()
        {
            var evnt = _controlPointRemovedEvent;
            if (evnt == null) return;

            evnt.InvokeSafe(this, EventArgs.Empty);
        }

        public void RemoveAt(int index)
        {
            // Both bounds are checked before any hook runs. With Count 3, index 3 throws here, so
            // BeforeRemoveAt never sees an invalid index.
            if (index < 0) throw new InvalidOperationException("Cannot remove control point at an index smaller than 0");
            if (Count <= index) throw new InvalidOperationException("Cannot remove control point: index is too big");

            BeforeRemoveAt(index);
            // The point is read before it leaves the list so it can be passed to AfterRemoveAt and
            // the event.
            var controlPoint = ControlPoints[index];
            ControlPoints.RemoveAt(index);
            AfterRemoveAt(controlPoint);

            var evnt = _controlPointRemovedEvent;
            if (evnt == null) return;

            var args = new ControlPointEventArgs(controlPoint, index);
            evnt.InvokeSafe(this, args);
        }

        public void Clear()
        {
            // Only the BeforeClearing hook runs here; no removal event is raised for the points
            // that are cleared.
            BeforeClearing();
            ControlPoints.Clear();
        }

        protected virtual void BeforeInsert(int index, Point3D point)
        {
        }

        protected virtual void AfterRemoveAt(ControlPoint controlPoint)
        {
        }

        protected virtual void BeforeRemoveAt(int index)
        {
        }

        protected virtual void AfterInsert(int index, ControlPoint controlPoint)
        {
        }

        protected virtual void BeforeClearing()
        {
        }
    }
}
