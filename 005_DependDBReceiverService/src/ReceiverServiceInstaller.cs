/*
 * Lets installer tools register the receiver service, which runs as NetworkService and starts
 * automatically.
 */
namespace DependDB.Receiver.Service
{
    using System.ComponentModel;
    using System.Configuration.Install;

    [RunInstaller(true)]
    public partial class ReceiverServiceInstaller : Installer
    {
        public ReceiverServiceInstaller()
        {
            // Adds the process and service installers to Installers before installation runs.
            InitializeComponent();
        }        
    }
}
