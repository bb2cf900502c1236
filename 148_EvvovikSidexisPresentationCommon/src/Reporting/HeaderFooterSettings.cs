/*
 * Holds the sizes used to lay out a report header and footer: a general font size, a headline font
 * size, a height, and a separate font size for each of the site-info rows 0 to 3. Each property
 * keeps its value in its own private double field. Each setter passes that field to the inherited
 * CompareSetRaiseProperty helper, so the class has no logic of its own beyond storing these
 * numbers.
 */
#region Using Directives


using VelnoLin.Tools.Types;

#endregion

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class HeaderFooterSettings : NotifyPropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// None of the seven fields is initialized and there is no constructor, so a new instance
        /// reports 0.0 for every size until a caller assigns it.
        /// </summary>
        private double _fontSize;
        private double _headlineFontSize;
        private double _height;
        private double _fontSizeSiteInfoRow0;
        private double _fontSizeSiteInfoRow1;
        private double _fontSizeSiteInfoRow2;
        private double _fontSizeSiteInfoRow3;

        #endregion

        #region Properties

        public double FontSize
        {
            get => _fontSize;
            // The field is passed by ref so the inherited helper can write to it, and the lambda
            // names the property; every setter below follows this same pattern.
            set => CompareSetRaiseProperty(ref _fontSize, value, () => FontSize);
        }

        public double HeadlineFontSize
        {
            get => _headlineFontSize;
            set => CompareSetRaiseProperty(ref _headlineFontSize, value, () => HeadlineFontSize);
        }

        public double Height
        {
            get => _height;
            set => CompareSetRaiseProperty(ref _height, value, () => Height);
        }

        /// <summary>
        /// The four row font sizes are independent values, one per row index from 0 to 3, and
        /// nothing here ties them to FontSize or to each other.
        /// </summary>
        public double FontSizeSiteInfoRow0
        {
            get => _fontSizeSiteInfoRow0;
            set => CompareSetRaiseProperty(ref _fontSizeSiteInfoRow0, value, () => FontSizeSiteInfoRow0);
        }

        public double FontSizeSiteInfoRow1
        {
            get => _fontSizeSiteInfoRow1;
            set => CompareSetRaiseProperty(ref _fontSizeSiteInfoRow1, value, () => FontSizeSiteInfoRow1);
        }

        public double FontSizeSiteInfoRow2
        {
            get => _fontSizeSiteInfoRow2;
            set => CompareSetRaiseProperty(ref _fontSizeSiteInfoRow2, value, () => FontSizeSiteInfoRow2);
        }

        public double FontSizeSiteInfoRow3
        {
            get => _fontSizeSiteInfoRow3;
            set => CompareSetRaiseProperty(ref _fontSizeSiteInfoRow3, value, () => FontSizeSiteInfoRow3);
        }

        #endregion
    }
}
