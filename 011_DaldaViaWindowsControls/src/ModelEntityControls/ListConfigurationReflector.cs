/*
 * Builds filtering support for lists from a form's bound cells. BuildFilterEntity creates a
 * temporary entity with one member per filter cell, copied from the source entity along each
 * cell's FilterPath or derived from the cell for named parameters. It rewires each cell's Content
 * to that member and records the generated names. Once the user has filled the filter object,
 * BuildFilterCondition turns the path-based cells into an And-joined query condition using those
 * recorded names, and CreateQueryParameters turns the parameter cells into query parameters.
 * BuildFilterEntity must therefore run on the same form before BuildFilterCondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;

using System.Threading;
using System.Globalization;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    class ListConfigurationReflector
    {

        /// <summary>
        /// Flattens tabs, sections, section columns and fields in order and keeps only bound cells;
        /// a form with no fields yields an empty array.
        /// </summary>
        public static BoundCell[] CollectBoundCells(Form form)
        {
            return form.Tabs
                .SelectMany(t => t.Sections)
                .SelectMany(s => s.SectionColumns)
                .SelectMany(sc => sc.Fields)
                .Where(c => c is BoundCell)
                .Cast<BoundCell>()
                .ToArray();
        }

        /// <summary>
        /// Mutates the cells it processes, since it rewrites their Content, and fills
        /// generatedNames and queryParameters supplied by the caller. Running it twice with the
        /// same dictionary throws on the duplicate keys.
        /// </summary>
        public static ModelEntityBase BuildFilterEntity(Form filterForm, AstStatement astStatement, Model model, List<QueryParameter> queryParameters, Dictionary<Cell, string> generatedNames, IDataContext dataContext)
        {
            // The current thread culture is captured once and used to localize friendly names.
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;

            if (filterForm == null) throw new ArgumentException("filterForm");
            // The entity being filtered comes from the statement's FROM source if one is given,
            // otherwise from the form's model entity name, so at least one of them is required.
            if (String.IsNullOrEmpty(filterForm.ModelEntityName) && (astStatement == null)) throw new ArgumentException("filterForm must have a model entity name or an astStatement has to be provided");
            if (model == null) throw new ArgumentException("model");
            if (queryParameters == null) throw new ArgumentException("queryParameters");
            if (generatedNames == null) throw new ArgumentException("generatedNames");


            ModelEntityBase originalModelEntity = null;
            if (astStatement != null)
            {
                originalModelEntity = model.Entities[astStatement.FromClause.SourceEntityName];
            }
            else
            {
                originalModelEntity = model.Entities[filterForm.ModelEntityName];
            }

            // A new Guid in the name keeps each filter entity distinct from other filter entities
            // built in the same model.
            ModelEntity filterEntity = new ModelEntity
            {
                Name = "FilterEntity_" + Guid.NewGuid().ToString()  
            };
                       
            // Counts every bound cell, not only filter cells, so default names may skip numbers; a
            // filter cell in third position is named USR_Col2.
            int propertyCount = 0;
            foreach (BoundCell cell in CollectBoundCells(filterForm))
            {
                if (!String.IsNullOrEmpty(cell.FilterPath))
                {
                    ModelEntityBase lastEntity = originalModelEntity;
                    
                    // For the path Order.Customer.Name, the loop walks the Order and Customer
                    // relations and Name becomes the target member.
                    string[] pathArray = cell.FilterPath.Split(new char[] { '.' });
                    string targetPropertyName = pathArray.Last();

                    string newName = "USR_Col" + propertyCount;
                    if (!String.IsNullOrEmpty(cell.FilterParameterName))
                    {
                        newName = "USR_" + cell.FilterParameterName;
                    }

                    //navigate to the last object in the path if it's a relation
                    for (int i = 0; i < pathArray.Length - 1; i++)
                    {
                        // A segment that is not a relation of the current entity is skipped, and
                        // navigation continues from the same entity.
                        if (lastEntity.Relations.Contains(pathArray[i]))
                        {
                            lastEntity = lastEntity.Relations[pathArray[i]].Target;
                        }
                    }

                    if (lastEntity.Properties.Contains(targetPropertyName))
                    {
                        ModelProperty originalProperty = lastEntity.Properties[targetPropertyName];
                        ModelProperty filterProperty = null;
                        // A calculated property is replaced by a plain property of the same CLR
                        // type, since only its type and name are needed for filter input.
                        if (originalProperty is CalculatedProperty)
                        {
                            filterProperty = CellUtils.DervicePropertyFromClrType(originalProperty.DataType);
                            filterProperty.Name = newName;
                            filterProperty.InvariantFriendlyName = originalProperty.InvariantFriendlyName;
                            filterProperty.PersistBehavior = PersistBehavior.None;
                            filterProperty.Ownership = Ownership.None;
                        }
                        else
                        {
                            filterProperty = originalProperty.ShallowCopy(newName, PersistBehavior.None, Ownership.None, true, true);
                        }
                        
                        // A cell whose FilterIsMandatory expression evaluates true gets a
                        // non-nullable filter member.
                        filterProperty.IsNullable = !CellUtils.EvaluateBooleanExpression(dataContext, cell.FilterIsMandatory);

                        filterEntity.Properties.Add(filterProperty);
                        // Pointing Content at the new member binds the cell to the filter object
                        // instead of the source entity.
                        cell.Content = "=Current." + newName;
                        
                        if (dataContext != null)
                        {
                            // When a data context is available, the localized friendly name
                            // replaces the name copied from the original.
                            filterProperty.InvariantFriendlyName = dataContext.Localizer.GetLocalizedFriendlyName(originalProperty,ci);
                        }

                    }
                    else if (lastEntity.Relations.Contains(targetPropertyName))
                    {
                        Relation originalRelation = lastEntity.Relations[targetPropertyName];
                        Relation filterRelation = originalRelation.ShallowCopy(newName, PersistBehavior.None, Ownership.None, true, true) as Relation;
                        // The back reference on the copied relation is named after the source
                        // entity.
                        filterRelation.BackReferenceName = originalModelEntity.Name;
                        filterRelation.BackReferenceInvariantFriendlyName = originalModelEntity.Name;
                        filterRelation.IsNullable = !CellUtils.EvaluateBooleanExpression(dataContext, cell.FilterIsMandatory);
                        filterEntity.Relations.Add(filterRelation);
                        
                        cell.Content = "=Current." + newName;

                        if (dataContext != null)
                        {
                            filterRelation.InvariantFriendlyName = dataContext.Localizer.GetLocalizedFriendlyName(originalRelation,ci);
                        }

                        
                    }
                    // The name is recorded for every cell with a FilterPath, even when the path
                    // resolved to neither a property nor a relation, and BuildFilterCondition
                    // looks it up later.
                    generatedNames.Add(cell,  newName);
                }
                else if (!String.IsNullOrEmpty(cell.FilterParameterName))
                {

                    ModelProperty property = null;
                    Relation relation = null;
                    // Cells that have no filter path but name a parameter get a property or
                    // relation derived from the cell itself.
                    CellUtils.DerivePropertyOrRelationFromCell(dataContext, cell, out property, out relation);

                    if (property != null)
                    {
                        filterEntity.Properties.Add(property);
                        cell.Content = "=Current." + cell.FilterParameterName;
                        // Each parameter starts with a null value and receives its real value
                        // later through CreateQueryParameter.
                        queryParameters.Add(new QueryParameter("@" + cell.FilterParameterName, null));
                    }
                    else if (relation != null)
                    {
                        RelationCellBase relationCell = cell as RelationCellBase;

                        relation.BackReferenceName = originalModelEntity.Name;
                        relation.BackReferenceInvariantFriendlyName = originalModelEntity.Name;

                        // When the relation cell names a list that exists as an entity view, the
                        // relation is retargeted to that view's target entity.
                        if (relationCell.List != null && model.EntityViews.Contains(relationCell.List))
                        {

                            relation.Target = model.EntityViews[relationCell.List].TargetEntity;
                        }
                        filterEntity.Relations.Add(relation);
                        // In this branch Content points at the USR_ prefixed name, while the
                        // property branch above points at the bare parameter name.
                        cell.Content = "=Current.USR_" + cell.FilterParameterName;
                        queryParameters.Add(new QueryParameter("@" + cell.FilterParameterName, null));
                    }

                }

                propertyCount += 1;
            }
            return filterEntity;
        }

        /// <summary>
        /// Formats a filter value as a literal in the ConditionBuilder TCQL syntax. Relation values
        /// become UUID literals or the null literal. For properties, the type is tested in the
        /// order numeric, boolean, date, Guid, and calculated properties are matched by their
        /// nullable CLR type.
        /// </summary>
        public static string BuildFilterConditionValue(ModelProperty property, Relation relation, object memberValue, string filterOperator)
        {
            if (relation != null)
            {
                // A relation value may be a loaded entity object or a raw Guid identifier;
                // anything else becomes the null literal.
                var entityObject = memberValue as EntityObject;
                var guid = memberValue as Guid?;
                if (entityObject != null)
                {
                    return ConditionBuilder.ToTCQLString(entityObject.ObjectUuid);
                }
                else if (guid.HasValue)
                {
                    return ConditionBuilder.ToTCQLString(guid.Value);
                }
                else
                {
                    return ConditionBuilder.TCQLNullString;
                }
            }
            else
            {   
            if ((property is NumericProperty) || ((property is CalculatedProperty) && (((property as CalculatedProperty).DataType == typeof(decimal?)))))
            {
                // Numbers use invariant formatting, so a decimal 12.5 becomes 12.5 regardless of
                // the user's decimal separator.
                return ((decimal)memberValue).ToString(CultureInfo.InvariantCulture.NumberFormat);
            }
            else if ((property is BooleanProperty) || ((property is CalculatedProperty) && (((property as CalculatedProperty).DataType == typeof(bool?)))))
            {
                return memberValue.ToString();
            }
            else if ((property is DateProperty) || (property is DateTimeProperty) || ((property is CalculatedProperty) && (((property as CalculatedProperty).DataType == typeof(DateTime?)))))
            {
                return ConditionBuilder.ToTCQLString((DateTime)memberValue);
            }
            else if ((property is GuidProperty) || ((property is CalculatedProperty) && (((property as CalculatedProperty).DataType == typeof(Guid?)))))
            {
                return ConditionBuilder.ToTCQLString((Guid)memberValue);
            }
            else if ((filterOperator == "Like") || (filterOperator == "Not Like"))
            {
                return "'%" + ConditionBuilder.EscapeTCQLString((string)memberValue) + "%'";
            }
            else
            {
                return ConditionBuilder.ToTCQLString((string)memberValue); 
            }
        }
            
        }

        /// <summary>
        /// Produces one condition of the form Alias.FilterPath, then the operator, then the value,
        /// or an empty string when the cell has no path, is marked to ignore its path, or has no
        /// value. For a relation, the suffix .TargetUuid, built from the target's non-prefixed
        /// name, compares by identifier.
        /// </summary>
        public static string BuildFilterCondition(BoundCell cell, string name, EntityObject filterEntityObject, AstStatement astStatement)
        {

            StringBuilder condition = new StringBuilder();

            if ((!String.IsNullOrEmpty(cell.FilterPath)) && (!cell.FilterIgnorePathInQuery ))
            {
                ModelProperty property = null;
                Relation relation = null;
                
                filterEntityObject.Entity.Properties.TryGetValue(name, out property);
                filterEntityObject.Entity.Relations.TryGetValue(name, out relation);

                bool hasArenteeValue = false;

                if ((property != null) || (relation != null))
                {
                    object memberValue = filterEntityObject.GetMember(name);

                    // When a relation member returns null, the stored relation identifier is used
                    // instead, so a relation that is set but not loaded still filters.
                    if (memberValue==null && relation!=null)
                    {

                        memberValue = filterEntityObject.RelationIdentifiers[name];
                    }

                    //Only build the filter condition if there is a member value. In case of lists retyping property to string,
                    //there cn be a filter that has no value. This should be handled
                    //like the case, that there is no filter condition

                    if (memberValue != null)
                    {
                        // An empty string counts as no value and produces no condition.
                        if ((memberValue as string) == String.Empty) hasArenteeValue = true;

                        if (!hasArenteeValue)
                        {

                            condition.Append( 
                                astStatement.FromClause.Alias + "." + cell.FilterPath);

                            if (relation!=null)
                            {
                                condition.Append("." + relation.Target.NonPrefixedName + "Uuid");   
                            }

                            if (!String.IsNullOrEmpty(cell.FilterOperator))
                            {
                                condition.Append(" " + cell.FilterOperator + " ");

                            }
                            else
                            {
                                // Equality is the default when the cell names no operator.
                                condition.Append(" = ");
                            }

                            condition.Append(  BuildFilterConditionValue(property, relation, memberValue, cell.FilterOperator));
                        }
                    }
                }
            }
            return condition.ToString();

        }

        /// <summary>
        /// Joins the non-empty conditions of all path-based filter cells with And; with no
        /// statement, or no cell producing a condition, the result is an empty string.
        /// </summary>
        public static string BuildFilterCondition(Form form, AstStatement astStatement, Dictionary<Cell, string> generatedNames, EntityObject filterEntityObject)
        {
            var filterCells = CollectBoundCells(form).Where(c => !String.IsNullOrEmpty(c.FilterPath));
            bool firstCondition = true;
            StringBuilder filterCondition = new StringBuilder();


            foreach (BoundCell cell in filterCells)
            {
                if (astStatement != null)
                {
                    // Indexing throws if the cell was not registered by BuildFilterEntity.
                    string name = generatedNames[cell];

                    string newCondition = BuildFilterCondition(cell, name, filterEntityObject, astStatement);
                    if (!String.IsNullOrEmpty(newCondition))
                    {
                        if (!firstCondition)
                        {
                            filterCondition.Append(" And ");
                        }
                        filterCondition.Append(newCondition);

                        firstCondition = false;
                    }
                }

            }
            return filterCondition.ToString();

        }

        public static QueryParameter CreateQueryParameter(BoundCell cell, EntityObject filterEntityObject, DataContextConnection dataContextConnection)
        {

            if (String.IsNullOrEmpty(cell.FilterParameterName)) throw new ArgumentException("cell.FilterParameterName must not be null or empty");
            object value = filterEntityObject.GetMember(cell.FilterParameterName);

            if (value is EntityObject)
            {
                RelationCellBase relationCell = cell as RelationCellBase;
                if (relationCell != null && !String.IsNullOrEmpty(relationCell.FilterValue))
                {
                    // A FilterValue starting with = is an expression, evaluated on the selected
                    // entity without the = sign and with the connection's environment when one is
                    // given; otherwise FilterValue is read as a member name.
                    if (relationCell.FilterValue.StartsWith("="))
                    {
                        if (dataContextConnection == null)
                        {
                            value = (value as EntityObject).Evaluate<object>(relationCell.FilterValue.Substring(1));
                        }
                        else
                        {
                            value = (value as EntityObject).Evaluate<object>(relationCell.FilterValue.Substring(1), dataContextConnection.DataContext.Environment, null);
                        }
                    }
                    else
                    {
                        value = (value as EntityObject).GetMember(relationCell.FilterValue);
                    }

                    // If the evaluated result is itself an entity, its UUID is used, so the
                    // parameter holds a plain value.
                    if (value is EntityObject)
                    {
                        value = (value as EntityObject).ObjectUuid;
                    }
                }
                else
                {
                    value = (value as EntityObject).ObjectUuid;
                }
            }

            return new QueryParameter("@" + cell.FilterParameterName, value);
        }

        /// <summary>
        /// ToArray runs every CreateQueryParameter call immediately, so the returned parameters
        /// reflect the filter object as it is at call time.
        /// </summary>
        public static IEnumerable<QueryParameter> CreateQueryParameters(Form form, EntityObject filterEntityObject, DataContextConnection dataContextConnection)
        {
            return CollectBoundCells(form)
                .Where(c => !String.IsNullOrEmpty(c.FilterParameterName))
                .Select(c => CreateQueryParameter(c, filterEntityObject, dataContextConnection))
                .ToArray();
        }
    }
}
