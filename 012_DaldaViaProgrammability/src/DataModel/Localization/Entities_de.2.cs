/*
 * Fills a model's entity localizers with German display texts, always stored under the language
 * key held in Lang. Each Set…Localization method takes one entity's localizer and writes the
 * entity name, the names of its properties and relations, the reverse names of those relations,
 * and the messages of its validation rules and permissions. SetLocalizations is the entry point.
 * It takes each entity's localizer from a DefaultLocalizer by key and passes it to a method here
 * or to the Entities_de class in the DaldaVia.UI.Common namespace. For GlobalSettings and
 * UserDetail, both run: the common one first, then the texts written here.
 */
namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Entities_de
    {
        /// <summary>
        /// Single language key that every assignment in this class indexes by, so changing it moves
        /// all of these texts to a different language slot at once. As a static readonly field, it
        /// is set before any method reads it and cannot be reassigned.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// Writes the German texts for the compensatory-time entity: the entity name, five property
        /// labels, the user relation in both directions, and the messages of two date rules. Every
        /// write is a plain indexer assignment, so a second call stores the same strings again and
        /// changes nothing.
        /// </summary>
        public static void SetCompensatoryTimeLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Zeitausgleich";
          // Property, relation and rule keys are plain strings that the compiler does not check.
          // If one of these members is renamed in the model, the matching key here must be renamed
          // by hand to keep the German label attached.
          target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Zeitausgleichs";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
          target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
          target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzter Tag des Zeitausgleichs";
          target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
          // The relation gets two texts: its own name, seen from this entity ("Benutzer"), and a
          // back-reference name, which here is this entity's own German name. Across the class,
          // back-reference texts name the entity that holds the relation, often in plural form.
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Zeitausgleich";
          // These two messages say that begin and end must fall on the same day unless a whole-day
          // entry is recorded, and that the end date must not be earlier than the start date. The
          // same wording is repeated, with another noun, for sick leave and vacation.
          target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit müssen am selben Tag liegen, wenn kein ganztägiger Zeitausgleich erfasst wird.";
          target.ValidationRules["APP_ValidateCompensatoryTimeBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss größer oder gleich dem Startdatum sein.";
        }

        /// <summary>
        /// Country needs only its entity name, the country-name label and the two-letter ISO code
        /// label; it has no relations or rules to localize here.
        /// </summary>
        public static void SetCountryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Land";
          target.Properties["APP_CountryName"].FriendlyName[Lang] = "Ländername";
          target.Properties["APP_IsoCode"].FriendlyName[Lang] = "ISO-Code (2stellig)";
        }

        /// <summary>
        /// Labels the parameters used to create an invoice. Two labels, "Rechnungsdatum" and
        /// "Abweichender Umsatz", are separate literal copies of the same texts in
        /// SetInvoiceLocalization. Both places must be edited together if the wording should stay
        /// identical.
        /// </summary>
        public static void SetCreateInvoiceParameterLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Rechnung erstellen";
          target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Rechnungsdatum";
          target.Properties["APP_InvoiceDescription"].FriendlyName[Lang] = "Rechnungstext";
          target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Rechnungsnummer";
          target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Abweichender Umsatz";
        }

        /// <summary>
        /// Customer has the most address and contact labels of any entity here, plus invoicing
        /// information and an agreed hourly rate. Its only relation is to Country.
        /// </summary>
        public static void SetCustomerLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Kunde";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Kundennummer";
          target.Properties["APP_CommercialRegNumber"].FriendlyName[Lang] = "Firmenbuchnummer";
          target.Properties["APP_CompanyName"].FriendlyName[Lang] = "Firmenname";
          target.Properties["APP_ContactInfo"].FriendlyName[Lang] = "Informationen zu Ansprechpartnern";
          target.Properties["APP_Email"].FriendlyName[Lang] = "Emailadresse";
          target.Properties["APP_Fax"].FriendlyName[Lang] = "Faxnummer";
          target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Vereinbarter Stundensatz";
          target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "z.Hd. bei Rechnungen";
          target.Properties["APP_InvoicingRules"].FriendlyName[Lang] = "Informationen zur Verrechnung";
          target.Properties["APP_Phone"].FriendlyName[Lang] = "Telefonnummer";
          target.Properties["APP_Street"].FriendlyName[Lang] = "Strasse";
          target.Properties["APP_Town"].FriendlyName[Lang] = "Ort";
          target.Properties["APP_VatID"].FriendlyName[Lang] = "UID-Nummer";
          target.Properties["APP_ZipCode"].FriendlyName[Lang] = "PLZ";
          // As with every relation pair, FriendlyName names the related entity ("Land"). The
          // back-reference text is the plural of this entity ("Kunden"), so a country's list of
          // customers gets a German heading.
          target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
            target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Kunden";
        }

        /// <summary>
        /// Department only needs its name and two labels. Its link to users is labelled from the
        /// user side in SetUserDetailLocalization, where "Benutzerdetails" is given as the
        /// back-reference text.
        /// </summary>
        public static void SetDepartmentLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Abteilung";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
        }

        /// <summary>
        /// Formatting profiles get labels for their expressions, their sort order and their
        /// key-figure options. Two permission messages state that users may read and change only
        /// public profiles and their own. Three rule messages tie percent display, number format
        /// and the planned-hours base to a key figure having been entered.
        /// </summary>
        public static void SetFormattingProfileLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Formatprofil";
          target.Properties["APP_Name"].FriendlyName[Lang] = "Name";
          target.Properties["APP_CaptionExpression"].FriendlyName[Lang] = "Formel für Beschreibung";
          target.Properties["APP_FooterExpression"].FriendlyName[Lang] = "Formel für Fußzeile";
          target.Properties["APP_BackgroundExpression"].FriendlyName[Lang] = "Formel für Hintergrundfarbe";
          target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Reihenfolge";
          target.Properties["APP_KeyFigureExpression"].FriendlyName[Lang] = "Formel für Kennzahl";
          target.Properties["APP_KeyFigureFormatPattern"].FriendlyName[Lang] = "Zahlenformat für Kennzahl";
          target.Properties["APP_ShowKeyFigureInPercent"].FriendlyName[Lang] = "Kennzahl in Prozent anzeigen";
          target.Properties["APP_UsePlannedHoursOfWorkAsBaseForKeyFigure"].FriendlyName[Lang] = "Sollstunden als Basis für Prozentwerte verwenden";
          // Only the ErrorMessage of these permissions is set here, not a FriendlyName. Any name
          // for them has to come from somewhere other than this method.
          target.Permissions["APP_ReadFormattingProfile"].ErrorMessage[Lang] = "Sie dürfen nur öffentliche und Ihre eigenen Formatprofile lesen.";
          target.Permissions["APP_WriteFormattingProfile"].ErrorMessage[Lang] = "Sie dürfen nur öffentliche und Ihre eigenen Formatprofile ändern.";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Formatprofile";
            // The friendly name of each of these rules is assigned an empty string, and the
            // explanatory German text goes only into the ErrorMessage that follows. The three
            // rules share one pattern: the option can only be used when a key figure is present.
            target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].ErrorMessage[Lang] = "Sie können die Kennzahl nur dann in Prozent anzeigen, wenn Sie eine Kennzahl eingegeben haben.";
            target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].ErrorMessage[Lang] = "Sie können für die Kennzahl nur dann ein Zahlenformat eingeben, wenn Sie eine Kennzahl eingegeben haben.";
            target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].ErrorMessage[Lang] = "Sie können die Sollstunden nur dann als Basis für den Prozentwert verwenden, wenn Sie ein Kennzahl eingegeben haben.";
        }

        /// <summary>
        /// Colour entries of a formatting profile: a caption and a colour, plus the relation back
        /// to the profile, whose back-reference text ("Formatprofil Farben") labels a profile's
        /// list of colours.
        /// </summary>
        public static void SetFormattingProfileColorLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Formatprofil Farbe";
          target.Properties["APP_Caption"].FriendlyName[Lang] = "Bezeichnung";
          target.Properties["APP_Color"].FriendlyName[Lang] = "Farbe";
          target.Relations["APP_FormattingProfile"].FriendlyName[Lang] = "Formatprofil";
            target.Relations["APP_FormattingProfile"].BackReferenceFriendlyName[Lang] = "Formatprofil Farben";
        }

        /// <summary>
        /// Global settings are localized in two layers. The common UI method writes its texts
        /// first, and then this method adds the labels for time-tracking, list-size, reporting and
        /// working-time-check settings.
        /// </summary>
        public static void SetGlobalSettingsLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
          // This call must come before the assignments below. Because each assignment replaces the
          // text stored for its key and language, any key both layers set ends up with this
          // method's wording. Moving the call to the end would reverse that.
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetGlobalSettingsLocalization(target);
          target.Properties["APP_AllowDurationTimesheets"].FriendlyName[Lang] = "Dauerbuchungen erlauben";
          target.Properties["APP_IncludeDurationTimesheetsInHoursOfWork"].FriendlyName[Lang] = "Dauerbuchungen in Arbeitszeitberechnung berücksichtigen";
          target.Properties["APP_ShowAbsoluteWorkingTimeInCalendar"].FriendlyName[Lang] = "Absolute Arbeitszeit im Kalender anzeigen";
          target.Properties["APP_NumberOfItemsInLists"].FriendlyName[Lang] = "Anzahl der Elemente in Listen";
          target.Properties["APP_NumberOfItemsInRelationCells"].FriendlyName[Lang] = "Anzahl der Elemente in Relation Cells";
          // Only the forward name of the calendar-week-rule relation is set here, with no
          // back-reference text. The calendar-week-rule entity itself is localized entirely by the
          // common class in SetLocalizations.
          target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Regel für erste Jahreswoche";
          // The permission message states that only administrators may change settings. Only the
          // message is localized, not a friendly name.
          target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Einstellungen verändern.";
          // Labels of the reporting layout settings: filter display, page orientation and size,
          // font, wrap mode and main colour. The font size label carries its unit in brackets
          // ("[pt]"), following the unit-in-brackets style used elsewhere, such as "[h]".
          target.Properties["APP_ReportingShowFilter"].FriendlyName[Lang] = "Filter anzeigen";
          target.Properties["APP_ReportingPageOrientation"].FriendlyName[Lang] = "Seitenausrichtung";
          target.Properties["APP_ReportingPageWidth"].FriendlyName[Lang] = "Papierbreite";
          target.Properties["APP_ReportingPageHeight"].FriendlyName[Lang] = "Papierhöhe";
          target.Properties["APP_ReportingFontFamily"].FriendlyName[Lang] = "Schriftart";
          target.Properties["APP_ReportingFontSize"].FriendlyName[Lang] = "Schriftgröße [pt]";
          target.Properties["APP_ReportingWrapMode"].FriendlyName[Lang] = "Zeilenumbruchsmodus";
          target.Properties["APP_ReportingMainColor"].FriendlyName[Lang] = "Hauptfarbe";
          // Labels of the three switches that turn daily, weekly and break validation on. The
          // limits they check are labelled on the working-time-limit entity, which this settings
          // entity links to through APP_WorkingTimeLimit further down.
          target.Properties["APP_DailyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Tagesarbeitszeit validieren";
          target.Properties["APP_WeeklyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Wochenarbeitszeit validieren";
          target.Properties["APP_BreakCheckIsActive"].FriendlyName[Lang] = "Pausen validieren";
          // The label itself marks this setting as obsolete in parentheses. The property is still
          // labelled so it keeps a German name wherever it is still shown.
          target.Properties["APP_TravelTimeIsWorkingTime"].FriendlyName[Lang] = "Reisezeit ist Arbeitszeit (obsolet)";
          target.Relations["APP_WorkingTimeLimit"].FriendlyName[Lang] = "Höchstarbeitszeit";
            target.Relations["APP_WorkingTimeLimit"].BackReferenceFriendlyName[Lang] = "Globale Einstellungen";
          // These two calendar labels use the same texts as the identically named properties in
          // SetUserDetailLocalization. Each copy is a separate literal, so wording changes must be
          // made in both.
          target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Überstunden im Zeitbuchungskalender anzeigen";
          target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Resturlaub im Zeitbuchungskalender anzeigen";
          target.Properties["APP_NumberOfItemsPerPageEditableLists"].FriendlyName[Lang] = "Anzahl der Elemente in editierbaren Listen pro Seite";
        }

        /// <summary>
        /// Outgoing invoices get labels for dates, amounts and the billing period, and a relation
        /// to Project whose back-reference text ("Rechnungen") names a project's invoices.
        /// </summary>
        public static void SetInvoiceLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Ausgangsrechnung";
          // APP_Costs and APP_ReadOnlyCosts get the same German label, so the two properties
          // appear with identical names. APP_Revenue ("Berechneter Umsatz") and
          // APP_ReadOnlyRevenue ("Umsatz") are given different labels.
          target.Properties["APP_Costs"].FriendlyName[Lang] = "Kosten lt. geleisteter Stunden";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Rechnungsdatum";
          target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Ausgangsrechnungsnummer";
          target.Properties["APP_PaymentReceivedOn"].FriendlyName[Lang] = "Bezahlt am";
          target.Properties["APP_Revenue"].FriendlyName[Lang] = "Berechneter Umsatz";
          target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Abweichender Umsatz";
          target.Properties["APP_Period"].FriendlyName[Lang] = "Periode";
          target.Properties["APP_ReadOnlyCosts"].FriendlyName[Lang] = "Kosten lt. geleisteter Stunden";
          target.Properties["APP_ReadOnlyRevenue"].FriendlyName[Lang] = "Umsatz";
          target.Relations["APP_Project"].FriendlyName[Lang] = "Projekt";
            target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Rechnungen";
        }

        /// <summary>
        /// A legal holiday has a date and a name and belongs to a holiday calendar. The
        /// back-reference text ("Feiertage") labels the holidays listed under a calendar.
        /// </summary>
        public static void SetLegalHolidayLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Feiertag";
          target.Properties["APP_LegalHolidayDate"].FriendlyName[Lang] = "Datum";
          target.Properties["APP_LegalHolidayName"].FriendlyName[Lang] = "Feiertagsname";
          target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Feiertagskalender";
            target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Feiertage";
        }

        /// <summary>
        /// The holiday calendar only needs its entity name and a name label. Users link to it
        /// through the relation labelled in SetUserDetailLocalization.
        /// </summary>
        public static void SetLegalHolidayCalendarLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Feiertagskalender";
          target.Properties["APP_LegalHolidayCalendarName"].FriendlyName[Lang] = "Name";
        }

        /// <summary>
        /// Means of transport carry a code, a description and a flag labelled as active travel
        /// time. Timesheets refer to them through the APP_JourneyMeansOfTransport relation labelled
        /// in SetTimesheetLocalization.
        /// </summary>
        public static void SetMeansOfTransportLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Verkehrsmittel";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_IsActiveTravelTime"].FriendlyName[Lang] = "Aktive Reisezeit";
        }

        /// <summary>
        /// Overtime corrections get labels for remark, effective date and hours, and the user
        /// relation. Unlike most rules in this class, APP_NoEmptyOvertimeCorrection gets a
        /// non-empty friendly name as well as a message. The message requires an overtime value for
        /// the chosen date.
        /// </summary>
        public static void SetOvertimeCorrectionLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Überstundenkorrektur";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
          target.Properties["APP_EffectiveDate"].FriendlyName[Lang] = "Stichtag";
          target.Properties["APP_OvertimeInHours"].FriendlyName[Lang] = "Überstunden";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Überstundenkorrekturen";
            target.ValidationRules["APP_NoEmptyOvertimeCorrection"].FriendlyName[Lang] = "Keine Überstundenkorrektur ohne Wert";
            target.ValidationRules["APP_NoEmptyOvertimeCorrection"].ErrorMessage[Lang] = "Ein Wert für die Überstunden zum gewählten Datum muss angegeben werden.";
        }

        /// <summary>
        /// Project labels cover budget, billing, dates, codes and three hourly-rate variants: the
        /// deviating rate, the effective rate and the customer's rate. The relation to Customer
        /// gets the back-reference text "Projekte".
        /// </summary>
        public static void SetProjectLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Projekt";
          target.Properties["APP_Billable"].FriendlyName[Lang] = "Verrechenbar";
          target.Properties["APP_Budget"].FriendlyName[Lang] = "Projektbudget";
          target.Properties["APP_BudgetInHours"].FriendlyName[Lang] = "Projektbudget [h]";
          target.Properties["APP_Closed"].FriendlyName[Lang] = "Abgeschlossen";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Projektcode";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_EndDate"].FriendlyName[Lang] = "Endedatum";
          target.Properties["APP_ExternalProjectCode"].FriendlyName[Lang] = "Externer Projektcode";
          target.Properties["APP_FixedPrice"].FriendlyName[Lang] = "Fixpreis";
          target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Abweichender Stundensatz";
          target.Properties["APP_InvoicingRules"].FriendlyName[Lang] = "Informationen zur Verrechnung";
          target.Properties["APP_ProjectName"].FriendlyName[Lang] = "Projekttitel";
          target.Properties["APP_StartDate"].FriendlyName[Lang] = "Startdatum";
          target.Properties["APP_Fullname"].FriendlyName[Lang] = "Projektlangname";
          target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Effektiver Stundensatz";
          target.Properties["APP_HourlyRateCustomer"].FriendlyName[Lang] = "Stundensatz des Kunden";
          target.Relations["APP_Customer"].FriendlyName[Lang] = "Kunde";
            target.Relations["APP_Customer"].BackReferenceFriendlyName[Lang] = "Projekte";
            // The two rule messages state that the end date must be after the start date, and that
            // a fixed-price project must always be marked billable.
            target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].ErrorMessage[Lang] = "Das Enddatum muss größer als das Startdatum sein.";
            target.ValidationRules["APP_ValidateBillableIfFixedPrice"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateBillableIfFixedPrice"].ErrorMessage[Lang] = "Ein Fixpreisprojekt muss immer als verrechenbar gekennzeichnet sein.";
        }

        /// <summary>
        /// Sick leave repeats the label and rule pattern of vacation and compensatory time: first
        /// and last day, whole-day flag, duration in hours, a remark, and the user relation. Only
        /// the nouns differ.
        /// </summary>
        public static void SetSickLeaveLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Krankenurlaub";
          target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Krankenurlaubs";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
          target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzter Tag des Krankenurlaubs";
          target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
          target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Krankenurlaube";
            // The rule keys here are the same as those used in SetVacationLocalization. They are
            // set on the sick-leave localizer, so each entity keeps its own message text under the
            // same key.
            target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss größer oder gleich dem Startdatum sein.";
            target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit müssen am selben Tag liegen, wenn kein ganztägiger Krankenurlaub erfasst wird.";
        }

        /// <summary>
        /// Tasks get labels for budget, billing flags, codes and rates, including the project's
        /// rate and whether the project is billable. The relation to Project uses "Tätigkeiten" as
        /// its back-reference text.
        /// </summary>
        public static void SetTaskLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Tätigkeit";
          target.Properties["APP_Budget"].FriendlyName[Lang] = "Budget";
          target.Properties["APP_BudgetInHours"].FriendlyName[Lang] = "Budget [h]";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Tätigkeitscode";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Abweichender Stundensatz";
          target.Properties["APP_NoBilling"].FriendlyName[Lang] = "Diese Tätigkeit nicht verrechnen";
          target.Properties["APP_Billable"].FriendlyName[Lang] = "Verrechenbar";
          target.Properties["APP_Fullname"].FriendlyName[Lang] = "Tätigkeitslangname";
          target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Effektiver Stundensatz";
          target.Properties["APP_HourlyRateProject"].FriendlyName[Lang] = "Stundensatz des Projekts";
          target.Properties["APP_ProjectIsBillable"].FriendlyName[Lang] = "Projekt ist verrechenbar";
          target.Properties["APP_Closed"].FriendlyName[Lang] = "Abgeschlossen";
          target.Relations["APP_Project"].FriendlyName[Lang] = "Projekt";
            target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Tätigkeiten";
            // The first message allows the no-billing option only for tasks of a billable project.
            // The second requires a project to be selected. Both rules have an empty-string
            // friendly name.
            target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Nur Tätigkeiten die zu einem verrechenbaren Projekt gehören können 'Diese Tätigkeit nicht verrechnen' verwenden.";
            target.ValidationRules["APP_ProjectRequired"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ProjectRequired"].ErrorMessage[Lang] = "Es muss ein Projekt ausgewählt werden.";
        }

        /// <summary>
        /// Template queries get labels for the query text, a Python script, the sort order and
        /// names. The relation to the target entity gets "Musterabfragen" as its back-reference
        /// text.
        /// </summary>
        public static void SetTemplateQueryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Musterabfrage";
          target.Properties["APP_Query"].FriendlyName[Lang] = "Abfrage";
          target.Properties["APP_PythonScript"].FriendlyName[Lang] = "Python Script";
          target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Reihenfolge";
          target.Properties["APP_TemplateQueryInvariantFriendlyName"].FriendlyName[Lang] = "Anzeigename";
          target.Properties["APP_TemplateQueryName"].FriendlyName[Lang] = "Name";
          target.Relations["APP_TargetEntity"].FriendlyName[Lang] = "Entität";
            target.Relations["APP_TargetEntity"].BackReferenceFriendlyName[Lang] = "Musterabfragen";
            // The friendly name of this permission is set to the same string as its key, not to
            // German text. Its message states that only administrators may change template
            // queries.
            target.Permissions["APP_TemplateQueryPermissionWrite"].FriendlyName[Lang] = "APP_TemplateQueryPermissionWrite";
            target.Permissions["APP_TemplateQueryPermissionWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Musterabfragen verändern.";
        }

        /// <summary>
        /// Timesheets have the largest set of texts in the class. It covers begin and end times,
        /// journey details, billing state, rates and derived values such as duration in days and
        /// hours. It also labels six relations, all of which use "Zeitbuchungen" as their
        /// back-reference text.
        /// </summary>
        public static void SetTimesheetLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Zeitbuchung";
          target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Beginnzeit";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung der Tätigkeit";
          target.Properties["APP_EndTime"].FriendlyName[Lang] = "Endzeit";
          target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Abweichender Stundensatz";
          target.Properties["APP_HourlyRateBilled"].FriendlyName[Lang] = "Gültiger Stundensatz bei Verrechnung";
          target.Properties["APP_IsDurationTimesheet"].FriendlyName[Lang] = "Nur Dauer erfassen";
          target.Properties["APP_JourneyDistance"].FriendlyName[Lang] = "Mit PKW gefahrene KM";
          target.Properties["APP_JourneyFrom"].FriendlyName[Lang] = "Abreiseort (bei Reise)";
          target.Properties["APP_JourneyTo"].FriendlyName[Lang] = "Zielort (bei Reise)";
          target.Properties["APP_Location"].FriendlyName[Lang] = "Arbeitsort";
          target.Properties["APP_NoBilling"].FriendlyName[Lang] = "Diese Buchung nicht verrechnen";
          target.Properties["APP_BeginTimeActual"].FriendlyName[Lang] = "Beginnzeit für Von-Bis Buchungen";
          target.Properties["APP_Billable"].FriendlyName[Lang] = "Verrechenbar";
          target.Properties["APP_Billed"].FriendlyName[Lang] = "Verrechnet";
          target.Properties["APP_CompanyNameActual"].FriendlyName[Lang] = "Firmenname";
          target.Properties["APP_DateActual"].FriendlyName[Lang] = "Datum";
          target.Properties["APP_DurationInDays"].FriendlyName[Lang] = "Dauer [PT]";
          target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
          target.Properties["APP_EndTimeActual"].FriendlyName[Lang] = "Endzeit für Von-Bis Buchungen";
          target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Effektiver Stundensatz";
          target.Properties["APP_HourlyRateProjectOrTask"].FriendlyName[Lang] = "Stundensatz aus Projekt oder Tätigkeit";
          target.Properties["APP_ProjectCodeActual"].FriendlyName[Lang] = "Projektcode";
          target.Properties["APP_ProjectOrTaskIsBillable"].FriendlyName[Lang] = "Projekt oder Tätigkeit ist verrechenbar";
          target.Properties["APP_Revenue"].FriendlyName[Lang] = "Umsatz";
          // Each relation gets the same back-reference text, so every related entity (invoice,
          // means of transport, project, task, user, weight) labels its list of timesheets
          // "Zeitbuchungen".
          target.Relations["APP_Invoice"].FriendlyName[Lang] = "Ausgangsrechnung";
            target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
          target.Relations["APP_JourneyMeansOfTransport"].FriendlyName[Lang] = "Verkehrsmittel";
            target.Relations["APP_JourneyMeansOfTransport"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
          target.Relations["APP_Project"].FriendlyName[Lang] = "Projekt";
            target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
          target.Relations["APP_Task"].FriendlyName[Lang] = "Tätigkeit";
            target.Relations["APP_Task"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
          target.Relations["APP_WorkingTimeWeight"].FriendlyName[Lang] = "Gewichtung";
            target.Relations["APP_WorkingTimeWeight"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
            // Seven rule messages: no hourly rate on fixed-price projects; end after begin; the
            // no-billing option only for billable projects; a task requires a project and must
            // belong to it; begin and end on the same day; no break weight on duration entries;
            // and no bookings on closed projects.
            target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].ErrorMessage[Lang] = "Es kann kein Stundensatz hinterlegt werden, da das zugehörige Projekt ein Fixpreisprojekt ist.";
            target.ValidationRules["APP_ValidateStartEndTime"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateStartEndTime"].ErrorMessage[Lang] = "Die Endzeit muss größer als die Beginnzeit sein.";
            target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Nur Tätigkeiten die zu einem verrechenbaren Projekt gehören können 'Diese Tätigkeit nicht verrechnen' verwenden.";
            target.ValidationRules["APP_ValidateTaskProjectSet"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateTaskProjectSet"].ErrorMessage[Lang] = "Wird eine Tätigkeit ausgewählt, muss ein Projekt ausgewählt werden.";
            target.ValidationRules["APP_ValidateTaskBelongsToProject"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateTaskBelongsToProject"].ErrorMessage[Lang] = "Wird eine Tätigkeit ausgewählt, muss sie dem übergeordneten Projekt zugeordnet werden.";
            target.ValidationRules["APP_ValidateStartEndOnSameDay"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateStartEndOnSameDay"].ErrorMessage[Lang] = "Beginn- und Endzeit müssen am selben Tag sein.";
            // This message pairs with the APP_ValidateBreak rule in
            // SetWorkingTimeWeightLocalization. That rule requires break weights to be 0, while
            // this one keeps duration timesheets from using a weight marked as a break.
            target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Dauer-Zeitbuchungen dürfen keine als Pause markierte Arbeitszeitgewichung verwenden.";
            target.ValidationRules["APP_ProjectMustNotBeClosed"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ProjectMustNotBeClosed"].ErrorMessage[Lang] = "Auf abgeschlossene Projekte darf nicht gebucht werden.";
        }

        /// <summary>
        /// Timesheet templates get a sort order, a title and the stored timesheet, plus the user
        /// relation. Two permissions limit reading and changing other users' templates to
        /// administrators.
        /// </summary>
        public static void SetTimesheetTemplateLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Musterbuchung";
          target.Properties["APP_TemplateSortOrder"].FriendlyName[Lang] = "Reihenfolge";
          target.Properties["APP_TemplateTitle"].FriendlyName[Lang] = "Titel";
          target.Properties["APP_Timesheet"].FriendlyName[Lang] = "Zeitbuchung";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Musterbuchungen";
            // As with the template-query permission, each friendly name here is set to its own key
            // string. Only the ErrorMessage carries German text.
            target.Permissions["APP_TimesheetTemplatePermissionRead"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionRead";
            target.Permissions["APP_TimesheetTemplatePermissionRead"].ErrorMessage[Lang] = "Nur Administratoren dürfen Templates anderer Benutzer lesen.";
            target.Permissions["APP_TimesheetTemplatePermissionWrite"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionWrite";
            target.Permissions["APP_TimesheetTemplatePermissionWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Templates anderer Benutzer ändern.";
        }

        /// <summary>
        /// User details are localized in two layers, like global settings. The common UI method
        /// runs first, and this method then adds employment dates, hourly rate, weekly hours, two
        /// relations and three display and check flags. Any key written by both ends up with the
        /// text set here.
        /// </summary>
        public static void SetUserDetailLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetUserDetailLocalization(target);
          target.Properties["APP_DateOfJoining"].FriendlyName[Lang] = "Eintrittsdatum";
          target.Properties["APP_DateOfSeparation"].FriendlyName[Lang] = "Austrittsdatum";
          target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Kalk. Stundensatz";
          target.Properties["APP_WeeklyHoursOfWork"].FriendlyName[Lang] = "Wochenarbeitszeit [h]";
          target.Relations["APP_Department"].FriendlyName[Lang] = "Abteilung";
            target.Relations["APP_Department"].BackReferenceFriendlyName[Lang] = "Benutzerdetails";
          // The back-reference text "Benutzer" labels the users assigned to a holiday calendar.
          // The department relation above uses "Benutzerdetails" for the same purpose.
          target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Feiertagskalender";
            target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Benutzer";
          target.Properties["APP_IgnoreWorkingTimeViolations"].FriendlyName[Lang] = "Arbeitszeitverletzungen nicht prüfen";
          target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Überstunden im Zeitbuchungskalender anzeigen";
          target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Resturlaub im Zeitbuchungskalender anzeigen";
        }

        /// <summary>
        /// Vacation labels follow the sick-leave pattern and add a special-leave flag. The two rule
        /// keys match those in SetSickLeaveLocalization, with texts that refer to vacation instead.
        /// </summary>
        public static void SetVacationLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Urlaub";
          target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Urlaubs";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
          target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzer Tag des Urlaubs";
          target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
          target.Properties["APP_SpecialLeave"].FriendlyName[Lang] = "Sonderurlaub";
          target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Urlaube";
            target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss größer oder gleich dem Startdatum sein.";
            target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit müssen am selben Tag liegen, wenn kein ganztägiger Urlaub erfasst wird.";
        }

        /// <summary>
        /// Vacation entitlements get a remark, a number of weeks and the date the entitlement
        /// arises, plus the user relation with the back-reference text "Urlaubsanspruch".
        /// </summary>
        public static void SetVacationEntitlementLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Urlaubsanspruch";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
          target.Properties["APP_NumberOfWeeks"].FriendlyName[Lang] = "Anzahl Wochen";
          target.Properties["APP_VacationEntitlementDate"].FriendlyName[Lang] = "Entstehungsdatum";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Urlaubsanspruch";
        }

        /// <summary>
        /// Weekly working hours get one label per weekday, lump-sum overtime, a validity range, a
        /// weekly sum and a calendar display flag. Eight rules each reject negative values for one
        /// weekday or for the monthly lump sum.
        /// </summary>
        public static void SetWeeklyHoursOfWorkLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Wochenarbeitsstunden";
          target.Properties["APP_HoursFriday"].FriendlyName[Lang] = "Freitag";
          target.Properties["APP_HoursMonday"].FriendlyName[Lang] = "Montag";
          target.Properties["APP_HoursSaturday"].FriendlyName[Lang] = "Samstag";
          target.Properties["APP_HoursSunday"].FriendlyName[Lang] = "Sonntag";
          target.Properties["APP_HoursThursday"].FriendlyName[Lang] = "Donnerstag";
          target.Properties["APP_HoursTuesday"].FriendlyName[Lang] = "Dienstag";
          target.Properties["APP_HoursWednesday"].FriendlyName[Lang] = "Mittwoch";
          target.Properties["APP_LumpSumOvertimePerMonth"].FriendlyName[Lang] = "Pauschalierte Überstunden pro Monat";
          target.Properties["APP_ValidFrom"].FriendlyName[Lang] = "Gültig ab";
          target.Properties["APP_ValidUntil"].FriendlyName[Lang] = "Gültig bis";
          target.Properties["APP_SumHours"].FriendlyName[Lang] = "Wochenarbeitsstunden";
          target.Properties["APP_HideLumpSumOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Pauschalierte Überstunden im Zeitbuchungskalender nicht anzeigen";
          target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Wochenarbeitszeit";
            // Despite the "MustBePositive" keys, each message text states "größer oder gleich 0",
            // so zero hours is described as allowed in what the user reads.
            target.ValidationRules["APP_HoursMondayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursMondayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Montag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursTuesdayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursTuesdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Dienstag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursWednesdayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursWednesdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Mittwoch müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursThursdayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursThursdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Donnerstag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursFridayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursFridayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Freitag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursSaturdayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursSaturdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Samstag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_HoursSundayMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_HoursSundayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Sonntag müssen größer oder gleich 0 sein.";
            target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].ErrorMessage[Lang] = "Die pauschalierten Überstunden pro Monat müssen größer oder gleich 0 sein.";
        }

        /// <summary>
        /// Working-time weights get labels for name, description, weight and a break flag. Their
        /// two rule messages require the weight to be at least 0, and exactly 0 for breaks.
        /// </summary>
        public static void SetWorkingTimeWeightLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Arbeitszeitgewichtung";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_Weight"].FriendlyName[Lang] = "Gewichtung";
          target.Properties["APP_WorkingTimeWeightName"].FriendlyName[Lang] = "Name";
          target.Properties["APP_IsBreak"].FriendlyName[Lang] = "Pause";
            target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].ErrorMessage[Lang] = "Die Gewichtung muss größer oder gleich 0 sein.";
            target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Die Gewichtung muss für Pausen 0 sein.";
        }

        /// <summary>
        /// Working-time limits get labels for daily and weekly maximum hours with and without
        /// travel time, break length and timing, information links, and a preconfigured flag. The
        /// relation to Country uses "Höchstarbeitszeiten" as its back-reference text.
        /// </summary>
        public static void SetWorkingTimeLimitLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Höchstarbeitszeit";
          target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
          target.Properties["APP_WorkingTimeLimitName"].FriendlyName[Lang] = "Name";
          target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
          target.Properties["APP_InfoUrl1"].FriendlyName[Lang] = "Info URL 1";
          target.Properties["APP_InfoUrl2"].FriendlyName[Lang] = "Info URL 2";
          target.Properties["APP_IsPreConfigured"].FriendlyName[Lang] = "Vordefiniert";
          target.Properties["APP_MaxDailyWorkingHours"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag exkl. Reisezeit[h]";
          target.Properties["APP_MaxDailyWorkingHoursIncludingActiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]";
          target.Properties["APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag inkl. aktiver und passiver Reisezeit [h]";
          target.Properties["APP_MaxWeeklyWorkingHours"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Woche inkl. aktiver Reisezeit [h]";
          target.Properties["APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Woche inkl. aktiver und passiver Reisezeit [h]";
          target.Properties["APP_MinBreakLengthInMinutes"].FriendlyName[Lang] = "Mindestpausenlänge [m]";
          target.Properties["APP_BreakAfterHours"].FriendlyName[Lang] = "Pause nach [h]";
          target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
            target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Höchstarbeitszeiten";
            // These rules have non-empty friendly names. Their messages describe an ordering of
            // the limits: daily including active travel must be at least daily excluding travel,
            // and the active-and-passive daily and weekly limits must be at least the lower ones.
            // A limit that is not preconfigured needs all required parameters.
            target.ValidationRules["APP_ValidateValidation"].FriendlyName[Lang] = "Validierung für Höchstarbeitszeit";
            target.ValidationRules["APP_ValidateValidation"].ErrorMessage[Lang] = "Wenn die Höchstarbeitszeit nicht vorkonfiguriert ist müssen alle verpflichteten Konfigurationsparameter eingegeben werden.";
            target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].FriendlyName[Lang] = "Validierung täglicher aktiver Reisezeit";
            target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Tag exklusive Reisezeit[h]'";
            target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validierung täglicher aktiver und passiver Reisezeit";
            target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Tag inkl. aktiver und passiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Tag exklusive Reisezeit[h]' und die 'Maximal Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]'";
            target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validierung wöchentlicher aktiver und passiver Reisezeit";
            target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Woche inkl. aktiver und passiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Woche inkl. aktiver Reisezeit [h]'";
            // The permission message states that predefined working-time limits may not be
            // deleted, matching the APP_IsPreConfigured flag labelled above.
            target.Permissions["APP_PreventDeletionOfPreConfigured"].ErrorMessage[Lang] = "Vordefinierte Höchstarbeitszeiten dürfen nicht gelöscht werden.";
        }

        /// <summary>
        /// User notes need only the entity name and the label of the note text.
        /// </summary>
        public static void SetUserNoteSignalLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Benutzernotiz";
          target.Properties["APP_Note"].FriendlyName[Lang] = "Notiz";
        }


        /// <summary>
        /// Entry point that localizes the whole model in one pass. It looks up each entity's
        /// localizer by key in targetLocalizer.Entities and hands it to the matching method.
        /// Entities not listed here receive no German text from this method, so a new entity needs
        /// both its own Set…Localization method and a line in this list.
        /// </summary>
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer targetLocalizer)
        {
          // Seven entities, including this one, are localized only by the common UI class, with no
          // additions here: calendar week rule, culture info, the three import entities,
          // user-detail role and user role.
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
          SetCompensatoryTimeLocalization(targetLocalizer.Entities["APP_CompensatoryTime"]);
          SetCountryLocalization(targetLocalizer.Entities["APP_Country"]);
          SetCreateInvoiceParameterLocalization(targetLocalizer.Entities["APP_CreateInvoiceParameter"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
          SetCustomerLocalization(targetLocalizer.Entities["APP_Customer"]);
          SetDepartmentLocalization(targetLocalizer.Entities["APP_Department"]);
          SetFormattingProfileLocalization(targetLocalizer.Entities["APP_FormattingProfile"]);
          SetFormattingProfileColorLocalization(targetLocalizer.Entities["APP_FormattingProfileColor"]);
          // GlobalSettings and UserDetail go to the local methods, which call their common
          // counterparts themselves. Calling the common method here as well would be redundant.
          SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
          SetInvoiceLocalization(targetLocalizer.Entities["APP_Invoice"]);
          SetLegalHolidayLocalization(targetLocalizer.Entities["APP_LegalHoliday"]);
          SetLegalHolidayCalendarLocalization(targetLocalizer.Entities["APP_LegalHolidayCalendar"]);
          SetMeansOfTransportLocalization(targetLocalizer.Entities["APP_MeansOfTransport"]);
          SetOvertimeCorrectionLocalization(targetLocalizer.Entities["APP_OvertimeCorrection"]);
          SetProjectLocalization(targetLocalizer.Entities["APP_Project"]);
          SetSickLeaveLocalization(targetLocalizer.Entities["APP_SickLeave"]);
          SetTaskLocalization(targetLocalizer.Entities["APP_Task"]);
          SetTemplateQueryLocalization(targetLocalizer.Entities["APP_TemplateQuery"]);
          SetTimesheetLocalization(targetLocalizer.Entities["APP_Timesheet"]);
          SetTimesheetTemplateLocalization(targetLocalizer.Entities["APP_TimesheetTemplate"]);
          SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
          DaldaVia.UI.Common.DataModel.Localization.Entities_de.SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
          SetVacationLocalization(targetLocalizer.Entities["APP_Vacation"]);
          SetVacationEntitlementLocalization(targetLocalizer.Entities["APP_VacationEntitlement"]);
          SetWeeklyHoursOfWorkLocalization(targetLocalizer.Entities["APP_WeeklyHoursOfWork"]);
          SetWorkingTimeWeightLocalization(targetLocalizer.Entities["APP_WorkingTimeWeight"]);
          SetWorkingTimeLimitLocalization(targetLocalizer.Entities["APP_WorkingTimeLimit"]);
          // The calls write to different entity localizers. Their order in this list does not
          // affect the result, except where a single method layers common texts under local ones.
          SetUserNoteSignalLocalization(targetLocalizer.Entities["APP_UserNoteSignal"]);
        }
    }
}
