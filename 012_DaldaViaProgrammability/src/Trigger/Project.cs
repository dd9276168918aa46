/*
 * Trigger validation for Project rows. It rejects a batch with more than one inserted row.
 * Otherwise it counts the other projects that share the inserted row's APP_Code and throws a
 * ValidationException naming that code if any exist.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Programmability.Trigger
{
  [ModelEntityTriggerAttribute]
  public class Project
  {
    [TriggerMethodAttribute]
    public static void Validate(ExecutionContext context)
    {
      if (context.Inserted.Length > 1)
        throw new ValidationException("Es kann nur ein Auftrag ausgewählt werden");

      dynamic project = context.Inserted[0];
      var dataContext = context.DataContext;

      // Prüfung, ob Projektcode bereits vorhanden ist.
      var select = @"From P In Project Where P.APP_Code = @PCode And P.ProjectUuid <> @Id Select New With { .Cnt = Count() }";
      // @Id excludes the row itself: projects whose ProjectUuid equals the inserted object's
      // ObjectUuid are not counted, so re-validating a stored project does not match its own code.
      var parameters = new[] {
                                new QueryParameter("@PCode", project.APP_Code),
                                new QueryParameter("@Id", project.ObjectUuid)
                            };

      // The query always returns a single row holding the count, so Cnt is 0 when no other project
      // uses the code.
      dynamic result = dataContext.SelectSingle(select, parameters);
      if (result.Cnt > 0)
        throw new ValidationException($"Der Auftragscode '{project.APP_Code}' existiert bereits.");
    }
  }
}
