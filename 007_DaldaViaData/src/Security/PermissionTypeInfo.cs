/*
 * Lists which permission types each kind of model target accepts, as pairs of a PermissionType and
 * a PermissionTarget. PermissionEvaluator groups this list by target once and uses it to reject
 * types that do not apply, such as Execute on an entity.
 */
using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.Data.Security
{
    public class PermissionTypeInfo
    {
        public PermissionTypeInfo(PermissionType identifier, PermissionTarget target)
        {
            this.Identifier = identifier;
            this.Target = target;
        }

        public PermissionTarget Target { get; private set; }
        public PermissionType Identifier { get; private set; }

        /// <summary>
        /// Builds a new list on every call; entities take five kinds, properties only Read and
        /// Write, actions Execute, and functions and entity views Allowed.
        /// </summary>
        public static IEnumerable<PermissionTypeInfo> GetInformation() => new List<PermissionTypeInfo>(){
                    new PermissionTypeInfo(PermissionType.Read, PermissionTarget.ModelEntity),
                    new PermissionTypeInfo(PermissionType.Write, PermissionTarget.ModelEntity),
                    new PermissionTypeInfo(PermissionType.Insert, PermissionTarget.ModelEntity),
                    new PermissionTypeInfo(PermissionType.Update, PermissionTarget.ModelEntity),
                    new PermissionTypeInfo(PermissionType.Delete, PermissionTarget.ModelEntity),
                    new PermissionTypeInfo(PermissionType.Read, PermissionTarget.ModelProperty),
                    new PermissionTypeInfo(PermissionType.Write, PermissionTarget.ModelProperty),
                    new PermissionTypeInfo(PermissionType.Execute, PermissionTarget.ModelAction),
                    new PermissionTypeInfo(PermissionType.Allowed, PermissionTarget.Function),
                    new PermissionTypeInfo(PermissionType.Allowed, PermissionTarget.EntityView)
                };
    }
}
