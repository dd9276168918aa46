/*
 * Carries the inputs of one import run: the definition text, the source bytes and file name, a
 * save flag, the task id, and optional definition id, target data context or its settings, and
 * completion and progress callbacks. All of them are set once in the constructor and are read-only
 * afterwards.
 */
using System;

namespace DaldaVia.Data.Import.Events
{
  public class PerformImportEventArgs 
  {
    /// <summary>
    /// Every parameter after importTaskId defaults to null, so readers of DefinitionId, Completed,
    /// TargetDataContext, TargetDataContextSettings and Progress must allow for null.
    /// </summary>
    public PerformImportEventArgs(string definition, byte[] sourceData, string sourceFileName, bool saveOnSuccess, string definitionName, Guid importTaskId, Guid? definitionId = null, Action completed = null, DataContext targetDataContext = null, DataContextSettings targetDataContextSettings = null, Action<string, long,long> progress = null)
    {
      this.Definition = definition;
      this.SourceData = sourceData;
      this.SourceFileName = sourceFileName;
      this.SaveOnSucess = saveOnSuccess;
      this.DefinitionName = definitionName;
      this.ImportTaskId = importTaskId;
      this.DefinitionId = definitionId;
      this.Completed = completed;
      this.TargetDataContext = targetDataContext;
      this.TargetDataContextSettings = targetDataContextSettings;
      this.Progress = progress;
    }
    public DataContext TargetDataContext { get; private set; }
    public DataContextSettings TargetDataContextSettings { get; private set; }
    public string Definition { get; private set; }
    public byte[] SourceData { get; private set; }
    public string SourceFileName { get; private set; }
    /// <summary>
    /// Receives the saveOnSuccess argument.
    /// </summary>
    public bool SaveOnSucess { get; private set; }
    public string DefinitionName { get; private set; }
    public Guid ImportTaskId { get; private set; }
    public Guid? DefinitionId { get; private set; }
    public Action Completed { get; private set; }
    public Action<string, long,long> Progress { get; private set; }
  }
}
