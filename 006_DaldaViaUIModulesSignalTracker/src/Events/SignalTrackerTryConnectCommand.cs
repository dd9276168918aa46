/*
 * Lets the user ask the manager view model's client to make sure its pipe connection to the
 * tracking process is up. Unlike the start command, it is enabled whenever a client is present,
 * whether connected or not.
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
    /// 实现 SignalTrackerTryConnectCommand 命令类
    /// </summary>
    [Export]
    public class SignalTrackerTryConnectCommand : Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            var model = parameter as SignalTrackerManagerViewModel;

            // A null parameter or one of another type disables the command, so Execute can assume
            // a non-null model.
            return model != null && model.SignalTrackerManagerClient != null;
        }

        /// <summary>
        /// 重写方法，实现尝试建立与 SignalTracker Process 命名管道连接命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            var model = parameter as SignalTrackerManagerViewModel;

            // AssertConnection is the same call OnStartup makes when the client is not connected.
            // Here it runs whatever the current connection state.
            model.SignalTrackerManagerClient.AssertConnection();
        }
    }
}
