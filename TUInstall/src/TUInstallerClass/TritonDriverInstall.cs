using System.Collections;
using System.Configuration.Install;
using TUInstall;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;


namespace TUInstallerClass
{
    [System.ComponentModel.RunInstaller(true)]
    public class TritonDriverInstall : System.Configuration.Install.Installer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public TritonDriverInstall()
        {   
            InitializeComponent();
        }

        /// <summary>
        /// Runs the base installer first, then the driver step. Driver problems are reported but
        /// never thrown, so they do not roll back the installation.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // A null message after the driver step means nothing is shown. The icon stays
            // Information unless a failure sets it to Error.
            string msg=null;
            MessageBoxIcon icon=MessageBoxIcon.Information;
            TUInstall.InstallComDriver.Run(ref msg, ref icon);
            if(msg!=null)
                MessageBox.Show(msg, "Triton Utility Installation", MessageBoxButtons.OK, icon);
       
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not during
            // finalization.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			components = new System.ComponentModel.Container();
		}
		#endregion

	}

}
