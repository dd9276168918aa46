/*
 * Holds the action and logical relation element localizers plus two visitors for change tracking.
 * Both element types copy through a copy constructor used by Clone, and their Accept calls Visit,
 * then base.Accept, then PostVisit. ClearDirtyFlagVisitor resets the dirty state of every
 * StringLocalizer it reaches, and CollectDirtyCulturesVisitor gathers changed or deleted cultures
 * so callers save only those.
 */
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Localization.Default
{
    public class ActionLocalizer : PermissionedElementLocalizer
    {
        public ActionLocalizer(string name) : base(name)
        {
            
        }

        public ActionLocalizer(ActionLocalizer source) : base(source)
        {

        }

        public override ModelElementLocalizer Clone()
        {
            return new ActionLocalizer(this);
        }

        /// <summary>
        /// A visitor sees this node in Visit before anything base.Accept walks, and in PostVisit
        /// after it, so it can set up and close per-action state.
        /// </summary>
        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            visitor.PostVisit(this);
        }
    }

    public class ClearDirtyFlagVisitor : LocalizerVisitorBase
    {
        public override void Visit(StringLocalizer stringLocalizer)
        {
            // base.Visit runs first so any behavior of the base visitor is kept before the flag is
            // reset.
            base.Visit(stringLocalizer);
            stringLocalizer.ClearDirtyFlag();
        }
    }

    public static class ClearDirtyFlagVisitorHelper
    {
        public static void ClearDirtyFlag(this ModelElementLocalizer localizer)
        {
            var visitor = new ClearDirtyFlagVisitor();
            localizer.Accept(visitor);
        }
    }

    public class CollectDirtyCulturesVisitor : LocalizerVisitorBase
    {
        public IEnumerable<string> DirtyCultures
        {
            get { return dirtyCultures; }
        }

        public override void Visit(StringLocalizer stringLocalizer)
        {
            // Deleted cultures are counted too, so a culture whose entry was removed is still
            // saved; for example, "fr" deleted and "de" edited yields {"fr", "de"}.
            foreach (var cultureName in stringLocalizer.DeletedCultures)
            {
                dirtyCultures.Add(cultureName);
            }

            foreach(var localization in stringLocalizer)
            {
                if (localization.Dirty)
                {
                    dirtyCultures.Add(localization.Culture);
                }
            }
        }

        #region Data members

        /// <summary>
        /// A set, so a culture dirty in many strings is saved once.
        /// </summary>
        System.Collections.Generic.HashSet<string> dirtyCultures = new HashSet<string>();

        #endregion
    }

    public class LogicalRelationLocalizer : PermissionedElementLocalizer
    {
        public LogicalRelationLocalizer(string name) : base(name)
        {
            
        }

        public LogicalRelationLocalizer(LogicalRelationLocalizer source) : base(source)
        {

        }

        public override ModelElementLocalizer Clone()
        {
            return new LogicalRelationLocalizer(this);
        }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            visitor.PostVisit(this);
        }       
    }
}
