/*
 * Sends power-down, power-up and refresh commands to a device at a given IP address as HTTP GETs
 * on the path api/v1 followed by the action name. Each request is fire-and-forget: the public
 * methods return at once, and the result or failure is only logged. Unlike the other services,
 * addresses here do not pass through ServerAddresses.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(ITapManagementService))]
    public class TapManagementService : ITapManagementService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TapManagementService));
        private const string TapManagementUrl = "http://{0}/api/v1/{1}";

        public TapManagementService()
        {
            // Reads its log4net settings from the agent's configuration file rather than the main
            // application's.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Agent.exe.log4net"));
        }
        public void PowerDown(string ipAddress)
        {
            PerformAction("powerdown",ipAddress);
        }

        public void PowerUp(string ipAddress)
        {
            PerformAction("powerup",ipAddress);
        }

        public void Refresh(string ipAddress)
        {
            PerformAction("refresh",ipAddress);
        }

        /// <summary>
        /// Uses a new WebClient per call, so commands to several devices can run at the same time.
        /// </summary>
        private void PerformAction(string action, string ipAddress)
        {
            try
            {
                Log.DebugFormat("Performing Action:{0} on IP Address:{1}",action,ipAddress);
                var client = new WebClient();
                client.DownloadStringCompleted += DashboardMethodCompleted;
                var uri = new Uri(String.Format(TapManagementUrl,ipAddress,action), UriKind.Absolute);
                // Returns before the request finishes. Network or server errors show up in
                // DashboardMethodCompleted, not in the catch below.
                client.DownloadStringAsync(uri);
            }
            catch (Exception ex)
            {
                Log.Error("Exception while performing Action:" + action, ex);
            }
        }

        private void DashboardMethodCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Both outcomes are only logged; nothing is reported back to the caller.
            if (e.Error != null)
            {
                Log.Error("Server Error while executing Tap Management Action", e.Error);
            }
            else
            {
                Log.Debug("Tap Management Call Result:" + e.Result);
            }
        }
    }
}
