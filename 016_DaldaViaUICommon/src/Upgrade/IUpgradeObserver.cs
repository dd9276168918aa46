/*
 * Callbacks for an upgrade run: per-item success or failure by Guid, with an optional id and
 * reason, plus showing and awaiting the dialog.
 */
using System;
using System.Collections.Generic;

namespace DaldaVia.UI.Common.Upgrade {
    public interface IUpgradeObserver {
        void Done(Guid itemId);
        void Failed(Guid? itemId, string reason);
        void ShowUpgradeDialog(IEnumerable<KeyValuePair<Guid,string>> items);
        void WaitForClosingDialog();
        void DoEvents();
    }
}
