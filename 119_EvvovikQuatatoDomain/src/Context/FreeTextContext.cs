/*
 * Holds the state of a free-text annotation placed on an oriented rectangle: the text, its size,
 * its mode, the scene resolution at creation and an input request dispatcher. Each setter stores
 * the new value and raises its own change event with the old and new values, and only when the
 * value actually differs. A text change also resets the mode, so subscribers hear about the mode
 * change before the text change. The overrides keep the text facing the viewer and reject
 * rectangles whose orientation is flipped relative to the fixed Z axis.
 */
using System;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Weak;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain.Context
{
    public class FreeTextContext : RectangleContext
    {
        public readonly double InitialSceneResolution;
        public readonly UserInputRequestDispatcher InputRequestDispatcher;

        public FreeTextContext(RectangleParams rectangleParams, UserInputRequestDispatcher inputRequestDispatcher,
            string text, double initialSceneResolution, double textSize, FreeTextMode textMode) : base(
            rectangleParams)
        {
            // The fixed reference axis (0,0,1) used by CanUpdateRectangle to check rectangle
            // orientation.
            _z = new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0);
            // The text is assigned before the mode, so the reset to Undefined in the UserText
            // setter is replaced by the textMode argument.
            UserText = text;
            InitialSceneResolution = initialSceneResolution;
            TextSize = textSize;
            TextMode = textMode;
            // The null check runs after the other fields are set, so a null dispatcher throws only
            // after that work is done.
            InputRequestDispatcher = inputRequestDispatcher ?? throw new ArgumentNullException(nameof(inputRequestDispatcher));
        }

        
        #region Events
        
        public event EventHandler<(string oldText, string newText)> TextChangedEvent
        {
            add
            {
                // Adding through CombineUnique means a handler that is added twice is meant to be
                // kept once.
                _textChangedEvent = OwsWeakMulticastDelegate.CombineUnique(_textChangedEvent, value);
            }

            remove
            {
                _textChangedEvent = OwsWeakMulticastDelegate.Remove(_textChangedEvent, value);
            }
        }



        public event EventHandler<(FreeTextMode oldTextMode, FreeTextMode newTextMode)> TextModeChangedEvent
        {
            add
            {
                _textModeChangedEvent = OwsWeakMulticastDelegate.CombineUnique(_textModeChangedEvent, value);
            }

            remove
            {
                _textModeChangedEvent = OwsWeakMulticastDelegate.Remove(_textModeChangedEvent, value);
            }
        }

        public event EventHandler<(double oldTextSize, double newTextSize)> TextSizeChangedEvent
        {
            add
            {
                _textSizeChangedEvent = OwsWeakMulticastDelegate.CombineUnique(_textSizeChangedEvent, value);
            }

            remove
            {
                _textSizeChangedEvent = OwsWeakMulticastDelegate.Remove(_textSizeChangedEvent, value);
            }
        }
        
        #endregion
        
        #region Private Members

        private readonly System.Windows.Media.Media3D.Vector3D _z;
        private OwsWeakMulticastDelegate _textChangedEvent;
        private string _userText;
        private OwsWeakMulticastDelegate _textModeChangedEvent;
        private FreeTextMode _textMode;
        private OwsWeakMulticastDelegate _textSizeChangedEvent;
        private double _textSize;
        
        #endregion

        #region Public Properties

        public FreeTextMode TextMode
        {
            get => _textMode;
            set
            {
                if (Equals(_textMode, value))
                    return;

                var oldTextMode = _textMode;

                _textMode = value;
                _textModeChangedEvent?.InvokeSafe(this, (oldTextMode, value));
            }
        }

        public double TextSize
        {
            get => _textSize;
            set
            {
                // The boxed Equals treats NaN as equal to NaN, so setting NaN again raises no
                // event.
                if (Equals(_textSize, value))
                    return;

                var oldTextSize = _textSize;

                _textSize = value;
                _textSizeChangedEvent?.InvokeSafe(this, (oldTextSize, value));
            }
        }

        public string UserText
        {
            get => _userText;
            set
            {
                if (Equals(value, _userText))
                    return;

                var oldText = _userText;

                _userText = value;

                //when text is changed, mode is undefined
                TextMode = FreeTextMode.Undefined;

                _textChangedEvent?.InvokeSafe(this, (oldText, value));
            }
        }

        #endregion

        #region Override methods

        public override System.Windows.Media.Media3D.Vector3D CalcNormalVector()
        {
            var normalZ = base.CalcNormalVector();
            var projectionPlane = getProjectionPlane();
                
            // The dot product both scales the normal and sets its sign: if DirN·normalZ is -0.5,
            // the result is -0.5·normalZ, which points the opposite way at half length.
            var n = System.Windows.Media.Media3D.Vector3D.DotProduct(projectionPlane.DirN, normalZ);
            if (n != 0)// otherwise: selected normal vector is already (nearly) perpendicular to the view-plane-normal
                return n * normalZ; // keep text always standing 

            // Only an exactly zero dot product reaches here; the base normal is then returned
            // unscaled.
            n = 1.0; //if normalZ is perpendicular to viewNorm just take n = 1

            return n * normalZ;
        }

        protected override bool CanUpdateRectangle(OrientedRectangle newRectangle)
        {
            if (!base.CanUpdateRectangle(newRectangle))
                return false;

            // The rectangle is accepted only if V×U has a positive Z component. For example, with
            // V=(1,0,0) and U=(0,1,0) the cross product is (0,0,1), which is accepted; swapping U
            // and V gives (0,0,-1), which is rejected.
            var x = System.Windows.Media.Media3D.Vector3D.CrossProduct(newRectangle.V, newRectangle.U);
            var z = _z;
            return System.Windows.Media.Media3D.Vector3D.DotProduct(x, z) > 0.0;
        }

        #endregion
    }
}
