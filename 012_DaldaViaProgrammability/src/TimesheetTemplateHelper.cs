/*
 * Copies a single property or relation value from a template entity object onto another entity
 * object. The target member is resolved by full name or, failing that, by its non-prefixed name.
 * Both overloads return the target member name and the copied value, or null when the target has
 * no matching member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability
{
    /// <summary>
    /// Contains methods to support setting timesheet template settings defined at the user settings level
    /// </summary>
    public static class TimesheetTemplateHelper
    {

        public static KeyValuePair<string, object>? TrySetMemberFromTemplate(
            EntityObject entityObject, EntityObject templateObject, ModelProperty member)
        {
            var name = member.Name;
            object value = null;

            // Example: when member.Name is absent on the target, the target member found under
            // member.NonPrefixedName supplies the name that is written.
            if (!entityObject.Entity.Properties.Contains(name))
            {
                ModelProperty prop;
                if (entityObject.Entity.Properties.TryGetValue(member.NonPrefixedName, out prop))
                    name = prop.Name;
                else
                    return null;
            }

            // Any exception from reading or writing is swallowed, and the pair is still returned:
            // it holds null if the read failed, or the read value if only the write failed.
            try
            {
                value = templateObject.GetMember(member.Name);
                entityObject.SetMember(name, value, false, true);
            }
            catch { }

            return new KeyValuePair<string, object>(name, value);
        }

        public static KeyValuePair<string, object>? TrySetMemberFromTemplate(
            EntityObject entityObject, EntityObject templateObject, Relation member)
        {
            var name = member.Name;
            object value = null;

            if (!entityObject.Entity.Relations.Contains(name))
            {
                Relation rel;
                if (entityObject.Entity.Relations.TryGetValue(member.NonPrefixedName, out rel))
                    name = rel.Name;
                else
                    return null;
            }

            try
            {
                value = templateObject.GetMember(member.Name);
                entityObject.SetMember(name, value, false, true);
            }
            catch { }

            return new KeyValuePair<string, object>(name, value);
        }
    }
}
