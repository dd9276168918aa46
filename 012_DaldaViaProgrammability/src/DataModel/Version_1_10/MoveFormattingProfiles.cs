/*
 * Adds two application-owned entities, a formatting profile and its colors, to the data model and
 * copies each existing SYS_FormattingProfile row into them. The whole migration runs only when
 * APP_FormattingProfile is not yet in the model, so a second run changes nothing. The profile
 * entity is added before the color entity because the color's relation looks the profile up by
 * key. The model is saved before any objects are created. Each source row's serialized
 * configuration is rewritten and parsed as XML, then split into expression columns on the profile
 * and one color row per background value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Programmability.DataModel.Version_1_10;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using System.Data.Common;
using System.Transactions;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("FADF7944-9CAE-4FC9-B817-D8F13D40C4BA", "Move formatting profiles to APP entity.", true)]
    public class MoveFormattingProfiles
    {
        [Batch("CD5F5B0E-48D4-4AFA-897C-1AE4870C9BB1", BatchMode.PerDatabase, true)]
        public static void MoveFormattingProfilesToAppEntity(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext dataContext = parameters.DataContext;

            // The entity is added under the Name FormattingProfile but checked here as
            // APP_FormattingProfile, the same key the color relation reads below. If that key
            // exists, no entity is added, the model is not saved and no data is copied.
            if (!model.Entities.Contains("APP_FormattingProfile"))
            {

                // Name is required and shown by default. The three expression columns hold up to
                // 4000 characters and may be null, because a source configuration may lack any of
                // them.
                ModelEntity appFormattingProfile
                    = new ModelEntity()
                    {
                        ElementGuid = new Guid("81CF2B28-D05E-472D-841E-454C36FB5620"),
                        Name = "FormattingProfile",
                        InvariantFriendlyName = "Formatting Profile",
                        Ownership = Ownership.ApplicationSpecific,
                        Properties =
            {

                    new TextProperty(){ Name="Name",IsDefaultDisplayProperty = true,InvariantFriendlyName="Name",MaxStorageSize = 100, IsNullable = false, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("8BC47822-BF89-4E10-A954-36B8ED65292A")},
                    new TextProperty(){ Name="CaptionExpression",InvariantFriendlyName="Caption Expression",MaxStorageSize = 4000, IsNullable = true, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("04305AB2-42AB-4153-98F4-9635543A701F")},
                    new TextProperty(){ Name="FooterExpression",InvariantFriendlyName="Footer Expression",MaxStorageSize = 4000, IsNullable = true, Ownership = Ownership.ApplicationSpecific,  ElementGuid = new Guid("F88DE422-1FEE-4A25-9ED0-073CC762EDA6")},
                    new TextProperty(){ Name="BackgroundExpression",InvariantFriendlyName="Background Expression",MaxStorageSize = 4000, IsNullable = true, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("1F9ACF3E-10C6-43EC-ACB9-F889244EF643")},
                    new NumericProperty(){ Name="SortOrder",InvariantFriendlyName="Sort Order",Precision = 18, Scale = 0, IsNullable = true, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("F0C03209-102B-4534-9231-E839DDDD856C")},

                    },
                        Relations =
            {
            new Relation()
                                {
                                    // This is a nullable link to a user, and the copy below never
                                    // sets it, so every migrated profile has no user.
                                    Name="UserDetail",
                                    InvariantFriendlyName="User",
                                    Target = model.Entities["APP_UserDetail"],
                                    BackReferenceName = "FormattingProfiles",
                                    BackReferenceInvariantFriendlyName = "Formatting profiles",
                                    IsNullable = true,
                                    Ownership = Ownership.ApplicationSpecific,
                                    ElementGuid=new Guid("DCD9F0FA-DB7A-4D3E-ADE8-98CAAEE34EF9"),
                                }
            },
                    };

                // This add must come before the color entity is built, because that entity's
                // relation target reads model.Entities["APP_FormattingProfile"] and needs this
                // entity already in the collection.
                model.Entities.Add(appFormattingProfile);

                // Each color has a caption of up to 100 characters and a color text of up to 10
                // characters, which is filled below as "#FFRRGGBB".
                ModelEntity appFormattingProfileColor
                    = new ModelEntity()
                    {
                        ElementGuid = new Guid("B1FFF7B0-D6EE-4C34-BD38-260530AB8248"),
                        Name = "FormattingProfileColor",
                        InvariantFriendlyName = "Formatting Profile Color",
                        Ownership = Ownership.ApplicationSpecific,
                        Properties =
            {

                    new TextProperty(){ Name="Caption",IsDefaultDisplayProperty = true,InvariantFriendlyName="Caption",MaxStorageSize = 100, IsNullable = false, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("C2E70342-EA08-4B66-930B-13C9C88A9C22")},
                    new TextProperty(){ Name="Color",InvariantFriendlyName="Color",MaxStorageSize = 10, IsNullable = false, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("5CF561B2-3743-45FA-BA9E-D3D33F0B51F6")},
                    },
                        Relations =
            {
            new Relation()
                                {
                                    Name="FormattingProfile",
                                    InvariantFriendlyName="Formatting Profile",
                                    Target = model.Entities["APP_FormattingProfile"],
                                    BackReferenceName = "FormattingProfileColors",
                                    BackReferenceInvariantFriendlyName = "Formatting profile colors",
                                    IsNullable = true,
                                    Ownership = Ownership.ApplicationSpecific,
                                    ElementGuid=new Guid("EE381E35-9F78-4630-8557-8C89182F9244"),
                                }
            },
                    };

                model.Entities.Add(appFormattingProfileColor);

                // Both new entities are saved before any data is copied, so the objects created
                // from them below belong to a stored model.
                dataContext.SaveModel(model);

                // Each source profile yields one new profile object, plus one color object for
                // each child of its BackgroundValues element.
                foreach (EntityObject sysFormattingProfile in dataContext.Select("From F In SYS_FormattingProfile Select F"))
                {
                    EntityObject appFormatingProfileObject = appFormattingProfile.CreateEntityObject<EntityObject>();

                    // The source's invariant friendly name becomes Name, which is non-nullable and
                    // limited to 100 characters.
                    appFormatingProfileObject.SetMember("Name", sysFormattingProfile.GetMember("FormattingProfileInvariantFriendlyName"));
                    appFormatingProfileObject.SetMember("SortOrder", sysFormattingProfile.GetMember("SortOrder"));

                    // The type and namespace names are moved to the TimesheetCalendar ones, so
                    // that the data-contract namespace matches the one queried below. The trailing
                    // dot in the first pattern means text that already names TimesheetCalendar
                    // does not match again, because a C, not a dot, follows Timesheet there.
                    string confugurartion = sysFormattingProfile.GetMember("Configuration").ToString().Replace("DaldaVia.UI.Modules.Timesheet.", "DaldaVia.UI.Modules.TimesheetCalendar.").Replace("DaldaVia.Windows.Controls", "DaldaVia.UI.Modules.TimesheetCalendar.Configuration");

                    XDocument configFragment = null;

                    // The rewritten text is encoded as UTF-8 without a byte order mark, and
                    // XDocument.Load parses that stream.
                    using (MemoryStream memoryStream = new MemoryStream(new UTF8Encoding(false).GetBytes(confugurartion)))
                    {
                        configFragment = XDocument.Load(memoryStream);
                        memoryStream.Close();
                    }

                    // This is the data-contract namespace produced by the rewrite above. Every
                    // configuration element below is looked up in it, except the color channels.
                    XNamespace tcuimonfns = XNamespace.Get("http://schemas.datacontract.org/2004/07/DaldaVia.UI.Modules.TimesheetCalendar.Configuration");

                    // An absent expression element leaves that nullable column unset.
                    XElement captionExpressionElement = configFragment.Root.Element(name: tcuimonfns + "CaptionExpression");
                    if (captionExpressionElement != null)
                        appFormatingProfileObject.SetMember("CaptionExpression", captionExpressionElement.Value);

                    XElement footerExpressionElement = configFragment.Root.Element(name: tcuimonfns + "FooterExpression");
                    if (footerExpressionElement != null)
                        appFormatingProfileObject.SetMember("FooterExpression", footerExpressionElement.Value);

                    XElement backgroundExpressionElement = configFragment.Root.Element(name: tcuimonfns + "BackgroundExpression");
                    if (backgroundExpressionElement != null)
                        appFormatingProfileObject.SetMember("BackgroundExpression", backgroundExpressionElement.Value);

                    // The profile is saved before its colors, which point to it through the
                    // FormattingProfile relation.
                    dataContext.SaveObject(appFormatingProfileObject);

                    // Each child is a Key/Value pair. Key becomes the caption, and Value holds the
                    // color channels in the System.Windows.Media data-contract namespace.
                    foreach (XElement colorElement in configFragment.Root.Element(name: tcuimonfns + "BackgroundValues").Elements())
                    {
                        EntityObject appFormatingProfileColorObject = appFormattingProfileColor.CreateEntityObject<EntityObject>();

                        appFormatingProfileColorObject.SetMember("FormattingProfile", appFormatingProfileObject);

                        appFormatingProfileColorObject.SetMember("Caption", colorElement.Element(name: tcuimonfns + "Key").Value);

                        XElement valueElement = colorElement.Element(name: tcuimonfns + "Value");
                        // Each channel is parsed as a byte, so a value outside 0–255 throws. Any
                        // alpha element is ignored and the alpha is always 255.
                        byte red = byte.Parse(valueElement.Element(name: XName.Get("R", "http://schemas.datacontract.org/2004/07/System.Windows.Media")).Value);
                        byte green = byte.Parse(valueElement.Element(name: XName.Get("G", "http://schemas.datacontract.org/2004/07/System.Windows.Media")).Value);
                        byte blue = byte.Parse(valueElement.Element(name: XName.Get("B", "http://schemas.datacontract.org/2004/07/System.Windows.Media")).Value);

                        // The color text is "#AARRGGBB", as a WPF Color prints it (built here without
                        // the WPF assembly, which the data layer does not load). For example, R=255,
                        // G=128, B=0 gives "#FFFF8000", which is 9 characters and fits the
                        // 10-character Color column.
                        appFormatingProfileColorObject.SetMember("Color", string.Format(CultureInfo.InvariantCulture, "#FF{0:X2}{1:X2}{2:X2}", red, green, blue));

                        // Colors are saved one at a time inside the loop, each after the profile
                        // it points to.
                        dataContext.SaveObject(appFormatingProfileColorObject);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes this feature's single batch as a delegate array.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[]
            {
                MoveFormattingProfiles.MoveFormattingProfilesToAppEntity
            };
        }
    }
}
