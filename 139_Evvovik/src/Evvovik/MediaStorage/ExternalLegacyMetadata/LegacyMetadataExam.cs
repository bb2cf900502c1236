using System;
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Contains the information for an exam
    /// </summary> 
    public class LegacyMetadataExam
    {
        private List<LegacyMetadataTakeFrame> _takeFrames;
        private List<LegacyMetadataProperty> _properties;
        private int _backgroundColor;
        private bool _brightnessContrastLimitROI;
        private int _height;
        private string _id;
        private bool _modified;
        private string _name;
        private int _objectsCount;
        private int _takeFrameTitleHeight;
        private DateTime _timeStamp;
        private int _width;
        private float _xPelsPerMeter;
        private float _yPelsPerMeter;
        private bool _isActiveExam;

        /// <summary>
        /// Takeframes in this exam
        /// </summary>
        public List<LegacyMetadataTakeFrame> TakeFrames
        {
            get { return _takeFrames; }
            set { _takeFrames = value; }
        }

        /// <summary>
        /// List of properties
        /// </summary>
        public List<LegacyMetadataProperty> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Exam Background color
        /// </summary>
        public int BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        /// <summary>
        /// Flag used to indicate the takeframes only consider the region of interest when computing the contrast/brightness.
        /// </summary>
        public bool BrightnessContrastLimitROI
        {
            get { return _brightnessContrastLimitROI; }
            set { _brightnessContrastLimitROI = value; }
        }

        /// <summary>
        /// Height in pixels
        /// </summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Exam ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Flag indicating whether the exam has changed since storage in the external metadata
        /// </summary>
        public bool Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }

        /// <summary>
        /// Human readable name of the exam
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The number of objects in the exam
        /// </summary>
        public int ObjectsCount
        {
            get { return _objectsCount; }
            set { _objectsCount = value; }
        }

        /// <summary>
        /// Extra height added to exam when takeframe titles are displayed
        /// </summary>
        public int TakeFrameTitleHeight
        {
            get { return _takeFrameTitleHeight; }
            set { _takeFrameTitleHeight = value; }
        }

        /// <summary>
        /// When the exam was last modified
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        /// <summary>
        /// Width in pixels
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Pixels per meter in the x direction
        /// </summary>
        public float XPelsPerMeter
        {
            get { return _xPelsPerMeter; }
            set { _xPelsPerMeter = value; }
        }

        /// <summary>
        /// Pixels per meter in the y direction
        /// </summary>
        public float YPelsPerMeter
        {
            get { return _yPelsPerMeter; }
            set { _yPelsPerMeter = value; }
        }

        /// <summary>
        /// Used to indicate whether the specified exam is active in the program
        /// </summary>
        public bool IsActiveExam
        {
            get { return _isActiveExam; }
            set { _isActiveExam = value; }
        }
    }
}
