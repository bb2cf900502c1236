using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Evvovik.Sidexis.Business.Common.AssemblyAttributes;
using Evvovik.Sidexis.Common.Resources.Properties;
using VelnoLin.Tools;

namespace Sidexis3G.SplashScreen
{
    /// <summary>
    /// About-Screen-Dialog, welcher über der SplashScreen angezeigt wird bzw.
    /// auf den durch den Button über die Versionsnummer im Hauptframe zurückgegriffen werden kann
    /// </summary>
    public class AboutForm : Form
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components;     

        /// <summary>
        /// Handle the mouse click on the web link label
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleWebLinkClick(object sender, EventArgs e)
        {
            // The link text from the resources is opened through the shell, so the system's
            // default handler for that link is started.
            Process.Start(new ProcessStartInfo(Resources.SplashScreenAbout_Label_WebLink));
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on the explicit Dispose path, not from the
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class then releases the form's own handle and controls.
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(574, 24);
            panel1.TabIndex = 3;
            // 
            // AboutForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(574, 400);
            Controls.Add(panel1);
            Name = "AboutForm";
            Text = "AboutForm";
            ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Created in InitializeComponent as a 574×24 strip at the top of the form.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
    }
}
