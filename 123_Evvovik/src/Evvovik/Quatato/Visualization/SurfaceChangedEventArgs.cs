/*
 * Event data holding one flag, whether a surface is enabled, set by the constructor and writable
 * afterward.
 */
using System;

namespace Evvovik.Quatato.Visualization {
    public class SurfaceChangedEventArgs : EventArgs { 
        public SurfaceChangedEventArgs(bool isEnabled) {
            this.IsSurfaceEnabled = isEnabled;
        }

		//-------------------------------   Properties   -------------------------------
        public bool IsSurfaceEnabled {get; set;} 
    }
}
