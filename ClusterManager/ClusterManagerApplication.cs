/*
 * The Cluster Manager (ApplicationType.ClusterManager, ClusterManager.config): the R230 application's classes on the
 * same start, without an instrument of its own to initialise; it keeps the cluster's instruments and launches SonoLab
 * for each of them (INSTRUMENT:/USER: arguments). Its window holds the five ClusterManagerTabs.
 */
using System.Threading.Tasks;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Unity;

namespace Taldarix.SonoLab.ClusterManager
{
    public class ClusterManagerApplication : R230Application
    {
        public override ApplicationType InitialApplicationType { get { return ApplicationType.ClusterManager; } }

        public override void Preinitialize()
        {
            base.Preinitialize();
            Standards.Instance.CreateClusterManagerConfigFile();   // read by the configuration that follows
        }

        /// <summary>
        /// Cluster mode is what the Cluster Manager turns on: only SonoLab must then be launched from here.
        /// </summary>
        protected override bool ShutdownIfClusterModeInvalid()
        {
            return false;
        }

        public override Task Start()
        {
            _container.Resolve<IClusterManagement>().EnsureFoldersAndConfigsExist();

            Invoke(() =>
            {
                var window = new ClusterManagerWindow { DataContext = _container.Resolve<ClusterManagerWindowViewModel>() };
                window.Closed += (s, e) => Shutdown();
                Application.Current.MainWindow = window;
                StaticDialogBoxManager.MainWindow = window;
                window.Show();
            });
            return Task.CompletedTask;
        }

        public override void AfterStart()
        {
            CloseSplashScreen();
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Publish(_currentUserManager.CurrentUser);
        }
    }
}
