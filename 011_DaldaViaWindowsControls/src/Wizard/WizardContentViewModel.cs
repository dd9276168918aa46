/*
 * Base view model for a wizard page that reports validation through IDataErrorInfo and flags work
 * in progress. It watches its own PropertyChanged, so raising a change for Error recomputes
 * HasError. Subclasses own the Error text and must raise that notification for HasError to follow
 * it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls.Wizard
{
  public abstract class WizardContentViewModel : ViewModel, IDataErrorInfo
  {
    private bool workInProgress;
    private bool hasError;

    public WizardContentViewModel()
    {
      WorkInProgress = false;
      PropertyChanged += new PropertyChangedEventHandler(WizardContentViewModel_PropertyChanged);
    }

    public bool WorkInProgress
    {
      get
      {
        return this.workInProgress;
      }
      set
      {
        workInProgress = value;

        OnPropertyChanged("WorkInProgress");

      }
    }

    public bool HasError
    {
      get
      {
        return hasError;
      }
      set
      {
        hasError = value;

        OnPropertyChanged("HasError");

      }
    }

    public abstract string Error {get;set;}

    public abstract string this[string columnName] { get; }

    public abstract void Validate(Type type);

    public virtual void OnCancel()
    {
      
    }

    void WizardContentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Error")
      {
        // A null or empty Error means no error; any other text sets HasError to true.
        HasError = (Error != null && Error.Length > 0);
      }
    }
  }
}
