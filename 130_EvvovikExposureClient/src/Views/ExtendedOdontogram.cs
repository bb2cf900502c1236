namespace Evvovik.Exposure.Client.Views
{
    using VelnoLin.Fundamentals.UI.Controls.Odontogram;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// Interaktionslogik für ExtendedOdontogram.xaml
    /// </summary>
    public partial class ExtendedOdontogram : UserControl
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ExtendedOdontogram"/> Klasse.
        /// </summary>
        public ExtendedOdontogram()
        {
            // Builds the tooth chart above a row holding the mixed and permanent dentition radio
            // buttons, which share one group so only one can be checked.
            this.InitializeComponent();
        }
    }
}
