/*
 * Turns a bound Permission into a list of permission type identifiers that suit the kind of object
 * the permission is attached to, for use as a one-way WPF binding converter. The parent's runtime
 * type picks a PermissionTarget, and the identifiers of all registered permission types with that
 * target are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Security;
using System.Windows.Data;
using System.Globalization;

namespace DaldaVia.UI.Modules.Administration
{
    public class GetAccessTypesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a Permission, including null, becomes null here and produces
            // an empty list.
            Permission permission = value as Permission;

            List<PermissionType> permissionList = new List<PermissionType>();

            if (permission == null)
            {
                return permissionList;
            }

            // The first matching parent type wins. A null parent, or a parent of none of these
            // five types, leaves the list empty.
            if (permission.Parent != null && permission.Parent is ModelEntityBase)
            {
                permissionList.AddRange(PermissionTypeInfo.GetInformation().Where(x => x.Target == PermissionTarget.ModelEntity).Select(x => x.Identifier));
            }
            else if (permission.Parent != null && permission.Parent is ModelProperty)
            {
                permissionList.AddRange(PermissionTypeInfo.GetInformation().Where(x => x.Target == PermissionTarget.ModelProperty).Select(x => x.Identifier));
            }
            else if (permission.Parent != null && permission.Parent is Relation)
            {
                // Relation parents are offered the same ModelProperty-target types as property
                // parents.
                permissionList.AddRange(PermissionTypeInfo.GetInformation().Where(x => x.Target == PermissionTarget.ModelProperty).Select(x => x.Identifier));
            }
            else if (permission.Parent != null && permission.Parent is ModelAction)
            {
                permissionList.AddRange(PermissionTypeInfo.GetInformation().Where(x => x.Target == PermissionTarget.ModelAction).Select(x => x.Identifier));
            }
            else if (permission.Parent != null && permission.Parent is EntityView)
            {
                permissionList.AddRange(PermissionTypeInfo.GetInformation().Where(x => x.Target == PermissionTarget.EntityView).Select(x => x.Identifier));
            }

            // A new list is built on every call, so no caller shares a list with another.
            return permissionList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is refused, so a binding that writes back through this converter
            // would get this exception.
            throw new NotSupportedException();
        }
    }
}
