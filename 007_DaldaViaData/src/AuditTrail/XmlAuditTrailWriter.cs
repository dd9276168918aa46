/*
 * Writes one AuditTrail element for a save, with a Member element for each non-calculated member
 * whose old and new text values differ. It also returns the names of those members. GetValue first
 * turns each value into invariant text, so the comparison is between strings. A null value is
 * written as an IsNull attribute instead of text.
 */
namespace DaldaVia.Data.AuditTrail
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Properties;

    /// <summary>
    /// Writes the audit trail entry of one save as XML: the members of the object with their stored (old) and saved (new) values.
    /// Public so that the namespace exists for scripts (the script preamble imports DaldaVia.Data.AuditTrail).
    /// </summary>
    public static class XmlAuditTrailWriter
    {
        /// <summary>
        /// Writes the members that the operation touches: every set member of an insert, the changed members of an
        /// update, every member of a delete; <paramref name="modifiedMemberNames"/> names them.
        /// </summary>
        internal static void WriteAuditTrail(EntityObject storedObject, EntityObject savedObject, XmlWriter writer, out IEnumerable<string> modifiedMemberNames, DatabaseOperation operation)
        {
            // storedObject may be null, for example on an insert. savedObject is dereferenced, so
            // it must not be null.
            if (storedObject != null && storedObject.ObjectUuid != savedObject.ObjectUuid)
            {
                throw new ArgumentException(Resource.XmlAuditTrailWriter_NotTheSameObjects);
            }

            // Members come from the saved object's content map. Calculated properties are skipped.
            var members = savedObject.ContentMap.ModelElements.Where(m => !(m.ModelElement is CalculatedProperty)).ToList();
            var modified = new List<string>();
            writer.WriteStartElement("AuditTrail");
            writer.WriteAttributeString("Entity", savedObject.ModelEntityName);
            writer.WriteAttributeString("ObjectUuid", savedObject.ObjectUuid.ToString());
            writer.WriteAttributeString("Operation", operation.ToString());
            foreach (var member in members)
            {
                // An insert has no old value and a delete has no new value. So an insert lists
                // only members that are set, and a delete lists only members that were stored
                // non-null.
                string oldValue = storedObject == null || operation == DatabaseOperation.Insert ? null : GetValue(storedObject, member);
                string newValue = operation == DatabaseOperation.Delete ? null : GetValue(savedObject, member);
                // The string == operator compares text. Two nulls, or "5" and "5", are skipped and
                // are not named as modified.
                if (oldValue == newValue)
                {
                    continue;
                }

                modified.Add(member.PrefixedName);
                writer.WriteStartElement("Member");
                writer.WriteAttributeString("Name", member.PrefixedName);
                // An insert writes only New, a delete writes only Old, and an update writes both.
                if (operation != DatabaseOperation.Insert)
                {
                    writer.WriteComment(Resource.XmlAuditTrailWriter_ControlValuesOld);
                    WriteValue(writer, "Old", oldValue);
                }

                if (operation != DatabaseOperation.Delete)
                {
                    writer.WriteComment(Resource.XmlAuditTrailWriter_ControlValuesNew);
                    WriteValue(writer, "New", newValue);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            modifiedMemberNames = modified;
        }

        private static void WriteValue(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(name);
            if (value == null)
            {
                // A null becomes IsNull="true", so it stays distinct from an empty string, which
                // writes an empty element.
                writer.WriteAttributeString("IsNull", "true");
            }
            else
            {
                writer.WriteString(value);
            }

            writer.WriteEndElement();
        }

        private static string GetValue(EntityObject entityObject, ModelElementInformation member)
        {
            // A relation is read through RelationIdentifiers by its prefixed name; any other
            // member is read by its index.
            object value = member.IsRelation ? entityObject.RelationIdentifiers.GetMember(member.PrefixedName, true) : entityObject.GetMember(member.Index, true);
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            var bytes = value as byte[];
            if (bytes != null)
            {
                // Byte arrays are written as Base64, so binary values can be compared and written
                // as text.
                return Convert.ToBase64String(bytes);
            }

            // RoundtripKind keeps the DateTime's Kind in the text. Invariant culture makes numbers
            // culture-independent: for example, 1.5 is always written as "1.5".
            return value is DateTime ? XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
