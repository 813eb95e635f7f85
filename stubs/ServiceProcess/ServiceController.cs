// STAND-IN for Windows service control (System.ServiceProcess), which Mono does not implement on
// Linux. It is a plain stand-in, not a service host: it runs nothing. Each named service is taken
// as installed and stopped; Start and Stop change the state this process keeps for that name at
// once, and every controller of the same name sees it after Refresh, as the real one does.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// Thrown when WaitForStatus does not see the status within its time.
    /// </summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController
    {
        private static readonly Dictionary<string, ServiceControllerStatus> services = new Dictionary<string, ServiceControllerStatus>(StringComparer.OrdinalIgnoreCase);
        private ServiceControllerStatus? status;

        public string MachineName { get; set; }

        public string ServiceName { get; set; }

        /// <summary>
        /// Read once and kept until Refresh, as the real controller does.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (this.status == null)
                {
                    this.status = this.Lookup();
                }
                return this.status.Value;
            }
        }

        public void Refresh()
        {
            this.status = null;
        }

        /// <summary>
        /// Throws InvalidOperationException when the service is already running.
        /// </summary>
        public void Start()
        {
            this.Change(ServiceControllerStatus.Running, "Cannot start service {0}: it is already running.");
        }

        /// <summary>
        /// Throws InvalidOperationException when the service is already stopped.
        /// </summary>
        public void Stop()
        {
            this.Change(ServiceControllerStatus.Stopped, "Cannot stop service {0}: it is not started.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            this.Refresh();
            while (this.Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException(string.Format("Service {0} did not reach {1} in time.", this.ServiceName, desiredStatus));
                }
                Thread.Sleep(250);
                this.Refresh();
            }
        }

        private ServiceControllerStatus Lookup()
        {
            if (string.IsNullOrEmpty(this.ServiceName))
            {
                throw new InvalidOperationException("Service name not set.");
            }
            lock (services)
            {
                ServiceControllerStatus known;
                return services.TryGetValue(this.ServiceName, out known) ? known : ServiceControllerStatus.Stopped;
            }
        }

        private void Change(ServiceControllerStatus to, string refusal)
        {
            lock (services)
            {
                if (this.Lookup() == to)
                {
                    throw new InvalidOperationException(string.Format(refusal, this.ServiceName));
                }
                services[this.ServiceName] = to;
            }
        }
    }
}
