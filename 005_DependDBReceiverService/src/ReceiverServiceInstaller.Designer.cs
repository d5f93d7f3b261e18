namespace DependDB.Receiver.Service
{
    using System.ComponentModel;
    using System.ServiceProcess;

    partial class ReceiverServiceInstaller
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// ReceiverService service process installer
        /// </summary>
        private ServiceProcessInstaller ReceiverServiceProcessInstaller;

        /// <summary>
        /// ReceiverService service installer
        /// </summary>
        private ServiceInstaller ReceiverServiceServiceInstaller;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ReceiverServiceProcessInstaller = new ServiceProcessInstaller();
            this.ReceiverServiceServiceInstaller = new ServiceInstaller();

            // 
            // ReceiverServiceProcessInstaller
            // 
            this.ReceiverServiceProcessInstaller.Account = ServiceAccount.NetworkService;
            this.ReceiverServiceProcessInstaller.Password = null;
            this.ReceiverServiceProcessInstaller.Username = null;
            // 
            // ReceiverServiceServiceInstaller
            // 
            this.ReceiverServiceServiceInstaller.Description = "Processes dependencies provided by the DependDB analyzer and inserts them into the DependDB";
            this.ReceiverServiceServiceInstaller.DisplayName = "DependDB Receiver Service";
            this.ReceiverServiceServiceInstaller.ServiceName = "DependDB Receiver Service";
            this.ReceiverServiceServiceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // ReceiverServiceInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.ReceiverServiceProcessInstaller,
            this.ReceiverServiceServiceInstaller});
        }

        #endregion
    }
}
