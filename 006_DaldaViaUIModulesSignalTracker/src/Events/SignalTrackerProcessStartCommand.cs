/*
 * Launches the background tracking process through the manager view model's client. It is enabled
 * only while that client exists, has not started the process and is not connected. Once OnStartup
 * asserts the connection, the command disables itself on the next requery; disconnecting in
 * OnShutdown clears one of the two blocking conditions.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Regions;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.SignalTracker.Events
{
    /// <summary>
    /// 实现 SignalTrackerProcessStartCommand 命令类
    /// </summary>
    [Export]
    public class SignalTrackerProcessStartCommand : Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            var model = parameter as SignalTrackerManagerViewModel;

            // Both flags must be false, so a process that has started but not yet connected still
            // blocks a second launch.
            return model != null && model.SignalTrackerManagerClient != null && !model.SignalTrackerManagerClient.SignalTrackerProcessStarted && !model.SignalTrackerManagerClient.Connected;
        }

        /// <summary>
        /// 重写方法，执行启动 SignalTracker Process 命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            var model = parameter as SignalTrackerManagerViewModel;

            model.SignalTrackerManagerClient.StartSignalTrackerProcess();
        }
    }
}
