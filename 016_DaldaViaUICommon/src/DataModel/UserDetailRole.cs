/*
 * An install batch that adds a calculated Fullname property to the APP_UserDetailRole entity and
 * marks it as the default display property. Its formula joins the display values of the linked
 * user detail and user role with " - ". For example, display values A and B give "A - B".
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using System.Data.SqlClient;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.DataModel
{
	[Feature("3C044D29-B1F7-4706-BDE5-A9A3A2E84667", "Update UserDetailRole", true)]
	public class UserDetailRole
	{
		[Batch("C3C2ED21-F159-47C5-8598-983CC8AB6DAF", BatchMode.Install, true)]
		public static void CreateAndUseDefaultDisplayProperty(BatchParameters parameters)
		{
			Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;

			// default display  for UserDetailRole is Fullname
			if (!model.Entities["APP_UserDetailRole"].Properties.Contains("APP_Fullname"))
			{
				// The fixed ElementGuid gives the property the same element identity on every
				// install.
				var Fullname = new DaldaVia.Data.DataModel.CalculatedProperty
				{
					Name = "Fullname",
					InvariantFriendlyName = "Fullname",
					Ownership = Ownership.ApplicationSpecific,
					ElementGuid = new Guid("CD311652-0740-4AAA-86C6-FC96CB88C223"),
					IsDefaultDisplayProperty = true,
					Formula = ":DisplayValue(Current.UserDetail) + ' - ' + :DisplayValue(Current.UserRole)"
				};
				// Reached only when the Contains check above finds no APP_Fullname on the entity.
				model.Entities["APP_UserDetailRole"].Properties.Add(Fullname);
			}
		}

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(UserDetailRole.CreateAndUseDefaultDisplayProperty), };
        }
	}
}
