/*
 * Fills a localizer's per-entity text tables with German strings: entity display names, property
 * and relation labels, back-reference labels, validation rule names and messages, and permission
 * denial messages. SetLocalizations is the entry point. It fetches each entity's localizer from
 * the Entities table by model name and hands it to one Set…Localization method, or for some
 * entities to the same-named method of the shared Entities_de class in UI.Common. Every assignment
 * writes under the single key held in Lang, so the file writes only German texts. The setters
 * share no state besides Lang and can run in any order, except that two of them first call their
 * shared counterpart and then add their own entries.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
	/// <summary>
	/// A static holder of setters with no per-call data, so a single setter can be called for one
	/// entity on its own, but only SetLocalizations covers the full set. Each setter indexes the
	/// localizer's Properties, Relations, ValidationRules and Permissions tables by member name, so
	/// every key string here has to match that entity's member name in the model exactly.
	/// </summary>
	public static class Entities_de {

		/// <summary>
		/// The language key under which every FriendlyName, BackReferenceFriendlyName and
		/// ErrorMessage entry in this class is stored. Each assignment reads this one field, so it
		/// alone ties all strings below to German.
		/// </summary>
		private static readonly string Lang = "de";

		/// <summary>
		/// Labels the compensatory-time absence entity: its day range, duration, whole-day flag,
		/// the user relation and two validation messages. Sick leave and vacation use the same
		/// property names and almost the same texts, so a wording change here usually belongs in
		/// SetSickLeaveLocalization and SetVacationLocalization as well.
		/// </summary>
		public static void SetCompensatoryTimeLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			// Each assignment stores one fixed string under the German key: the entity name first,
			// then properties, relations and rules addressed by their model names. Running the
			// method again writes the same values again.
			target.FriendlyName[Lang] = "Zeitausgleich";
			// BeginTime and EndTime are labelled as the first and last day of the period rather
			// than as times of day, unlike the timesheet labels for the same property names.
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Zeitausgleichs";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzter Tag des Zeitausgleichs";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			// The back-reference label names this entity as seen through the user relation from
			// the other side. Here it stays singular, while the other absence setters use plural
			// forms such as 'Krankenurlaube' and 'Urlaube'.
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Zeitausgleich";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit m\u00fcssen am selben Tag liegen, wenn kein ganzt\u00e4giger Zeitausgleich erfasst wird.";
			// The text says the end date must be greater than the start date. Vacation and sick
			// leave carry the same sentence under the rule key APP_ValidateVacationBeginEndTime
			// rather than this key.
			target.ValidationRules["APP_ValidateCompensatoryTimeBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss gr\u00f6\u00dfer dem Startdatum sein.";
		}

		/// <summary>
		/// Country is the target of relations from customers, invoices, companies and working-time
		/// limits. Each of those setters gives the back-reference its own plural label ('Kunden',
		/// 'Rechnungen', 'Gesellschaften', 'Höchstarbeitszeiten'), so this setter only labels the
		/// country's own fields.
		/// </summary>
		public static void SetCountryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Land";
			target.Properties["APP_CountryName"].FriendlyName[Lang] = "Ländername";
			// The label tells users the ISO code has two characters, so the text shown and the
			// data entered are expected to agree on that length.
			target.Properties["APP_IsoCode"].FriendlyName[Lang] = "ISO-Code (2stellig)";
			target.Properties["APP_IsEuMember"].FriendlyName[Lang] = "EU-Mitglied";
		}

		/// <summary>
		/// Labels the parameter entity behind creating an invoice ('Rechnung erstellen'). Its
		/// property names overlap those of the invoice entity, and the invoice's service-period
		/// messages quote the 'Leistungszeitraum' wording used here, not the invoice's own
		/// 'Leistungszeit' labels.
		/// </summary>
		public static void SetCreateInvoiceParameterLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Rechnung erstellen";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Rechnungsdatum";
			target.Properties["APP_InvoiceDescription"].FriendlyName[Lang] = "Rechnungstext";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Rechnungsnummer";
			target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Abweichender Umsatz";
			target.Properties["APP_ServiceStartDate"].FriendlyName[Lang] = "Leistungszeitraum Beginn";
			target.Properties["APP_ServiceEndDate"].FriendlyName[Lang] = "Leistungszeitraum Ende";
			target.Properties["APP_InvoiceNumberIsSet"].FriendlyName[Lang] = "InvoiceNumberIsSet";
		}

		/// <summary>
		/// Customer labels cover address, contact, billing and registration fields plus the country
		/// relation. HourlyRate, InvoicingRules, PaymentTarget, InvoiceFAO and EmailBilling recur
		/// on projects, where a customer-derived rate is labelled 'Stundensatz des Kunden'. Keep
		/// these labels in step with SetProjectLocalization when renaming.
		/// </summary>
		public static void SetCustomerLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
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
			// The unit in brackets is part of the label text. The same 'Zahlungsziel [Tage]'
			// appears on projects and invoices and is quoted word for word inside the invoice
			// message for APP_ValidateDiscountDays.
			target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Zahlungsziel [Tage]";
			target.Properties["APP_Phone"].FriendlyName[Lang] = "Telefonnummer";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Strasse";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Ort";
			target.Properties["APP_VatID"].FriendlyName[Lang] = "UID-Nummer";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "PLZ";
			target.Properties["APP_EmailBilling"].FriendlyName[Lang] = "Emailadresse Verrechnung";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
			// 'Kunden' is the plural under which a country lists its customers. Invoices and
			// companies label their own country back-references separately, so a country can show
			// several such lists.
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Kunden";
		}

		/// <summary>
		/// A department has only a code and a description. Users point to it through the
		/// APP_Department relation labelled in SetUserDetailLocalization, whose back-reference
		/// reads 'Benutzerdetails'.
		/// </summary>
		public static void SetDepartmentLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Abteilung";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
		}

		/// <summary>
		/// Formatting profile labels name expressions for caption, footer, timesheet grouping and a
		/// key figure, together with its number format, percent display and planned-hours base. The
		/// three validation rules at the end all tie an option to the key figure: by their
		/// messages, percent display, a number format or planned hours as percent base may be set
		/// only once a key figure has been entered.
		/// </summary>
		public static void SetFormattingProfileLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Formatprofil";
			target.Properties["APP_Name"].FriendlyName[Lang] = "Name";
			target.Properties["APP_CaptionExpression"].FriendlyName[Lang] = "Formel für Beschreibung";
			target.Properties["APP_FooterExpression"].FriendlyName[Lang] = "Formel für Fußzeile";
			target.Properties["APP_BackgroundExpression"].FriendlyName[Lang] = "Formel für Gruppierung der Zeitbuchungen";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Reihenfolge";
			target.Properties["APP_KeyFigureExpression"].FriendlyName[Lang] = "Formel für Kennzahl";
			target.Properties["APP_KeyFigureFormatPattern"].FriendlyName[Lang] = "Zahlenformat für Kennzahl";
			target.Properties["APP_ShowKeyFigureInPercent"].FriendlyName[Lang] = "Kennzahl in Prozent anzeigen";
            target.Properties["APP_UsePlannedHoursOfWorkAsBaseForKeyFigure"].FriendlyName[Lang] = "Sollstunden als Basis für Prozentwerte verwenden";
			// Read and write permission texts say users may access public profiles and their own.
			// This pairs with the user relation below, labelled as whom the profile is visible
			// for.
			target.Permissions["APP_ReadFormattingProfile"].ErrorMessage[Lang] = "Sie dürfen nur öffentliche und Ihre eigenen Formatprofile lesen.";
			target.Permissions["APP_WriteFormattingProfile"].ErrorMessage[Lang] = "Sie dürfen nur öffentliche und Ihre eigenen Formatprofile ändern.";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Formatprofil sichtbar für";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Formatprofile";
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].FriendlyName[Lang] = string.Empty;
			// Each key-figure rule gets an empty display name followed by its message. The message
			// is the German text these three rules carry.
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].ErrorMessage[Lang] = "Sie können die Kennzahl nur dann in Prozent anzeigen, wenn Sie eine Kennzahl eingegeben haben.";
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].ErrorMessage[Lang] = "Sie können für die Kennzahl nur dann ein Zahlenformat eingeben, wenn Sie eine Kennzahl eingegeben haben.";
            target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].ErrorMessage[Lang] = "Sie können die Sollstunden nur dann als Basis für den Prozentwert verwenden, wenn Sie ein Kennzahl eingegeben haben.";
		}

		/// <summary>
		/// A color row belongs to one formatting profile. As the labels read, its Caption holds a
		/// value produced by the profile's formula and Color the color for it, and the profile
		/// lists these rows under 'Farben'.
		/// </summary>
		public static void SetFormattingProfileColorLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Formatprofil Farbe";
			target.Properties["APP_Caption"].FriendlyName[Lang] = "Wert aus Formel";
			target.Properties["APP_Color"].FriendlyName[Lang] = "Farbe";
			target.Relations["APP_FormattingProfile"].FriendlyName[Lang] = "Formatprofil";
			target.Relations["APP_FormattingProfile"].BackReferenceFriendlyName[Lang] = "Farben";
		}

		/// <summary>
		/// Settings labels are built in two layers. The shared UI.Common setter writes its entries
		/// first, and the assignments below then add the time-tracking, reporting, working-time
		/// check and invoice-numbering settings.
		/// </summary>
		public static void SetGlobalSettingsLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
            // Called before any local assignment so that, for a key both layers set, the text
            // written afterwards by this method is the one left in the table.
            UI.Common.DataModel.Localization.Entities_de.SetGlobalSettingsLocalization(target);
			target.Properties["APP_AllowDurationTimesheets"].FriendlyName[Lang] = "Dauerbuchungen erlauben";
			target.Properties["APP_IncludeDurationTimesheetsInHoursOfWork"].FriendlyName[Lang] = "Dauerbuchungen in Arbeitszeitberechnung berücksichtigen";
			target.Properties["APP_ShowAbsoluteWorkingTimeInCalendar"].FriendlyName[Lang] = "Absolute Arbeitszeit im Kalender anzeigen";
			target.Properties["APP_NumberOfItemsInLists"].FriendlyName[Lang] = "Anzahl der Elemente in Listen";
			target.Properties["APP_NumberOfItemsInRelationCells"].FriendlyName[Lang] = "Anzahl der Elemente in Relation Cells";
            // CalendarWeekRule is a relation here, not a property. The entity it points to is
            // labelled wholly by the shared setter called first in SetLocalizations.
            target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Regel für erste Jahreswoche";
			// Denial text for the settings write permission. It states that only administrators
			// may change settings.
			target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Einstellungen verändern.";
			target.Properties["APP_ReportingShowFilter"].FriendlyName[Lang] = "Filter anzeigen";
			target.Properties["APP_ReportingPageOrientation"].FriendlyName[Lang] = "Seitenausrichtung";
			target.Properties["APP_ReportingPageWidth"].FriendlyName[Lang] = "Papierbreite";
			target.Properties["APP_ReportingPageHeight"].FriendlyName[Lang] = "Papierhöhe";
			target.Properties["APP_ReportingFontFamily"].FriendlyName[Lang] = "Schriftart";
			target.Properties["APP_ReportingFontSize"].FriendlyName[Lang] = "Schriftgröße [pt]";
			target.Properties["APP_ReportingWrapMode"].FriendlyName[Lang] = "Zeilenumbruchsmodus";
			target.Properties["APP_ReportingMainColor"].FriendlyName[Lang] = "Hauptfarbe";
			// Switches labelled for daily working time, weekly working time and breaks, plus
			// checking all time blocks for breaks. The limits themselves are held on the
			// working-time limit entity reached through the APP_WorkingTimeLimit relation below.
			target.Properties["APP_DailyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Tagesarbeitszeit validieren";
			target.Properties["APP_WeeklyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Wochenarbeitszeit validieren";
			target.Properties["APP_BreakCheckIsActive"].FriendlyName[Lang] = "Pausen validieren";
			target.Properties["APP_BreakCheckAllWorkDurationsForBreaksIsActive"].FriendlyName[Lang] = "Alle Zeitblöcke auf Pausen prüfen";
			// The label itself marks this switch as obsolete to the user. The property key stays
			// as written because it is looked up by name.
			target.Properties["APP_TravelTimeIsWorkingTime"].FriendlyName[Lang] = "Reisezeit ist Arbeitszeit (obsolet)";
			target.Relations["APP_WorkingTimeLimit"].FriendlyName[Lang] = "Höchstarbeitszeit";
			target.Relations["APP_WorkingTimeLimit"].BackReferenceFriendlyName[Lang] = "Globale Einstellungen";
            // These two calendar display switches carry the same labels as the per-user switches
            // in SetUserDetailLocalization, so renaming one pair usually means renaming both.
            target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Überstunden im Zeitbuchungskalender anzeigen";
            target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Resturlaub im Zeitbuchungskalender anzeigen";
            target.Properties["APP_NumberOfItemsPerPageEditableLists"].FriendlyName[Lang] = "Anzahl der Elemente in editierbaren Listen pro Seite";
            target.Properties["APP_ShowHomeOfficeInfo"].FriendlyName[Lang] = "Home-Office Info anzeigen";
            target.Properties["APP_DisplayDeviatingRevenueAtInvoices"].FriendlyName[Lang] = "Abweichenden Nettoumsatz anzeigen";
            target.Properties["APP_DeviatingUserManagementListName"].FriendlyName[Lang] = "Abweichende Liste für die Benutzerverw. in den Kontoinformationen";
            // Three invoice-numbering settings: the prefix structure, the number of digits in the
            // running sequence, and whether the sequence restarts when the prefix changes. They
            // sit beside the InvoiceNumber entity, which stores a prefix with its latest sequence
            // number.
            target.Properties["APP_InvoiceNumberPrefixStructure"].FriendlyName[Lang] = "Struktur Präfix Rechnungsnummer";
            target.Properties["APP_NumberOfInvoiceSequenceDigits"].FriendlyName[Lang] = "Anzahl Stellen in fortlaufender Sequenz";
            target.Properties["APP_RestartInvoiceSequenceOnChange"].FriendlyName[Lang] = "Neustart der fortlaufender Sequenz bei Präfix-Änderung";
		}

		/// <summary>
		/// Invoice labels cover amounts (costs from hours, net, deviating net, gross, VAT, gross
		/// minus cash discount, payment amount), billing address fields, cash-discount terms, the
		/// service period and status flags. The relations to project and country each get a plural
		/// back-reference of 'Rechnungen'.
		/// </summary>
		public static void SetInvoiceLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Ausgangsrechnung";
			target.Properties["APP_Costs"].FriendlyName[Lang] = "Kosten lt. geleisteter Stunden";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Rechnungsdatum";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Ausgangsrechnungsnummer";
			target.Properties["APP_PaymentReceivedOn"].FriendlyName[Lang] = "Bezahlt am";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Nettoumsatz";
            target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Abweichender Nettoumsatz";
			target.Properties["APP_Period"].FriendlyName[Lang] = "Periode";
			// Same text as APP_Costs. APP_ReadOnlyRevenue just below likewise repeats the
			// APP_Revenue label, so the read-only and editable variants look identical to the
			// user.
			target.Properties["APP_ReadOnlyCosts"].FriendlyName[Lang] = "Kosten lt. geleisteter Stunden";
			target.Properties["APP_ReadOnlyRevenue"].FriendlyName[Lang] = "Nettoumsatz";
			target.Properties["APP_ServiceStartDate"].FriendlyName[Lang] = "Leistungszeit Beginn";
			target.Properties["APP_ServiceEndDate"].FriendlyName[Lang] = "Leistungszeit Ende";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Projekt";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Rechnungen";
            target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Zahlungsziel [Tage]";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Straße";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "PLZ";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Ort";
			target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "z.Hd. bei Rechnungen";
			// The cash discount is described by a percentage, a number of days and a due date. Per
			// its message, the first rule below reports incomplete discount data when only some of
			// these are filled in.
			target.Properties["APP_DiscountPercentage"].FriendlyName[Lang] = "Skonto [%]";
			target.Properties["APP_DiscountDays"].FriendlyName[Lang] = "Bei Zahlung innerhalb [Tage]";
			target.Properties["APP_DiscountDueDate"].FriendlyName[Lang] = "Skonto gültig bis";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Rechnungen";
			target.Properties["APP_GrossRevenue"].FriendlyName[Lang] = "Brutto Umsatz";
			target.Properties["APP_InvoiceDetailCount"].FriendlyName[Lang] = "Anzahl Rechnungspositionen";
			target.Properties["APP_IncludeTimesheetsOnReport"].FriendlyName[Lang] = "Inkl. Zeitnachweis am Rechnungsdokument";
			target.Properties["APP_InvoiceIsSent"].FriendlyName[Lang] = "Rechnung versendet";
			target.Properties["APP_PaymentAmount"].FriendlyName[Lang] = "Zahlungsbetrag";
			target.Properties["APP_InvoiceNumberIsSet"].FriendlyName[Lang] = "Rechnungsnummer ist ausgefüllt";
			target.Properties["APP_ReadOnlyVat"].FriendlyName[Lang] = "USt.";
			target.Properties["APP_ReadOnlyGrossRevenueWithDiscount"].FriendlyName[Lang] = "Brutto Umsatz abzgl. Skonto";
			target.ValidationRules["APP_ValidateDiscountData"].ErrorMessage[Lang] = "Die Eingaben für das Skonto sind nicht vollständig.";
            // The quoted names are the labels of APP_PaymentTarget and APP_DiscountDays in this
            // method, so renaming either label means editing this text too. For example, a payment
            // target of 14 days with a discount window of 30 days is the case this message
            // describes, since 14 is not >= 30.
            target.ValidationRules["APP_ValidateDiscountDays"].ErrorMessage[Lang] = "'Zahlungsziel [Tage]' muss >= 'Bei Zahlung innerhalb [Tage]' sein";
            // The three service-period messages quote 'Leistungszeitraum Beginn' and
            // 'Leistungszeitraum Ende', the wording of the invoice-creation parameter labels. Per
            // the last message, only an end before the start is reported, so a one-day period with
            // equal dates fits the stated rule.
            target.ValidationRules["APP_ValidateServiceStartDate"].ErrorMessage[Lang] = "'Leistungszeitraum Beginn' ist ein Pflichtfeld.";
            target.ValidationRules["APP_ValidateServiceEndDate"].ErrorMessage[Lang] = "'Leistungszeitraum Ende' ist ein Pflichtfeld.";
            target.ValidationRules["APP_ValidateServicePeriod"].ErrorMessage[Lang] = "'Leistungszeitraum Ende' darf nicht vor dem 'Leistungszeitraum Beginn' sein.";
		}

		/// <summary>
		/// A holiday is a dated, named row belonging to one holiday calendar, listed there under
		/// 'Feiertage'. The calendar itself has only a name, and users link to a calendar through
		/// the relation labelled in SetUserDetailLocalization.
		/// </summary>
		public static void SetLegalHolidayLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Feiertag";
			target.Properties["APP_LegalHolidayDate"].FriendlyName[Lang] = "Datum";
			target.Properties["APP_LegalHolidayName"].FriendlyName[Lang] = "Feiertagsname";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Feiertagskalender";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Feiertage";
		}

		public static void SetLegalHolidayCalendarLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Feiertagskalender";
			target.Properties["APP_LegalHolidayCalendarName"].FriendlyName[Lang] = "Name";
		}

		/// <summary>
		/// Means of transport carries an 'Aktive Reisezeit' flag. The working-time limit labels
		/// separate hours with active and with passive travel time, and timesheets link here
		/// through APP_JourneyMeansOfTransport.
		/// </summary>
		public static void SetMeansOfTransportLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Verkehrsmittel";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_IsActiveTravelTime"].FriendlyName[Lang] = "Aktive Reisezeit";
		}

		/// <summary>
		/// An overtime correction records a number of overtime hours for a user at a cutoff date.
		/// Unlike most rules here, its rule gets a German display name as well as a message, and
		/// the message asks for an hours value for the chosen date.
		/// </summary>
		public static void SetOvertimeCorrectionLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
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
		/// Project labels include three hourly-rate fields: the project's own deviating rate, the
		/// rate taken from the customer and the effective rate. EmailBilling and InvoiceFAO come
		/// with *Actual variants. Task and timesheet repeat this pattern one level down, so the
		/// labels describe rates passing from customer to project to task to timesheet.
		/// </summary>
		public static void SetProjectLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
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
			target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Zahlungsziel [Tage]";
			target.Properties["APP_ProjectName"].FriendlyName[Lang] = "Projekttitel";
			target.Properties["APP_StartDate"].FriendlyName[Lang] = "Startdatum";
			target.Properties["APP_Fullname"].FriendlyName[Lang] = "Projektlangname";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Effektiver Stundensatz";
			target.Properties["APP_HourlyRateCustomer"].FriendlyName[Lang] = "Stundensatz des Kunden";
			target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "z.Hd. bei Rechnungen";
			target.Properties["APP_EmailBilling"].FriendlyName[Lang] = "Emailadresse Verrechnung";
			// Same text as APP_EmailBilling, and APP_InvoiceFAOActual below repeats
			// APP_InvoiceFAO. The plain and *Actual properties therefore show identical labels.
			target.Properties["APP_EmailBillingActual"].FriendlyName[Lang] = "Emailadresse Verrechnung";
			target.Properties["APP_InvoiceFAOActual"].FriendlyName[Lang] = "z.Hd. bei Rechnungen";
			target.Relations["APP_Customer"].FriendlyName[Lang] = "Kunde";
			target.Relations["APP_Customer"].BackReferenceFriendlyName[Lang] = "Projekte";
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].ErrorMessage[Lang] = "Das Enddatum muss größer als das Startdatum sein.";
			// Per its message, a fixed-price project must always be marked billable. The timesheet
			// rule APP_IfFixedPriceNoHourlyRate is the matching text on bookings, refusing an
			// hourly rate when the project is fixed-price.
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].ErrorMessage[Lang] = "Ein Fixpreisprojekt muss immer als verrechenbar gekennzeichnet sein.";
		}

		/// <summary>
		/// Sick leave mirrors vacation almost line for line, including the rule keys
		/// APP_ValidateVacationBeginEndTime and APP_ValidateBeginTimeEndTimeSameDay. These are
		/// looked up under the same strings in both entities.
		/// </summary>
		public static void SetSickLeaveLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Krankenurlaub";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Krankenurlaubs";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzter Tag des Krankenurlaubs";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Krankenurlaube";
			// The rule key carries the vacation name even in this entity. The lookup uses the
			// string exactly as written, so it has to stay identical to the rule's name in this
			// entity's model.
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss größer dem Startdatum sein.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit müssen am selben Tag liegen, wenn kein ganztägiger Krankenurlaub erfasst wird.";
		}

		/// <summary>
		/// Task labels mirror the project's budget, code, rate and closed fields, adding the
		/// NoBilling switch and a combined code-and-description label. Its two rule messages say
		/// that NoBilling may be used only on tasks of a billable project, and that a project must
		/// be chosen.
		/// </summary>
		public static void SetTaskLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Tätigkeit";
			target.Properties["APP_Budget"].FriendlyName[Lang] = "Budget";
			target.Properties["APP_BudgetInHours"].FriendlyName[Lang] = "Budget [h]";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Tätigkeitscode";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Abweichender Stundensatz";
			// NoBilling ('do not bill this task') and Billable are separate properties with
			// opposite wording. ProjectIsBillable is the project-level flag the NoBilling message
			// refers to.
			target.Properties["APP_NoBilling"].FriendlyName[Lang] = "Diese Tätigkeit nicht verrechnen";
			target.Properties["APP_Billable"].FriendlyName[Lang] = "Verrechenbar";
			target.Properties["APP_Fullname"].FriendlyName[Lang] = "Tätigkeitslangname";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Effektiver Stundensatz";
			target.Properties["APP_HourlyRateProject"].FriendlyName[Lang] = "Stundensatz des Projekts";
			target.Properties["APP_ProjectIsBillable"].FriendlyName[Lang] = "Projekt ist verrechenbar";
			target.Properties["APP_Closed"].FriendlyName[Lang] = "Abgeschlossen";
			target.Properties["APP_CodeAndDescription"].FriendlyName[Lang] = "Tätigkeit";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Projekt";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Tätigkeiten";
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = string.Empty;
			// SetTimesheetLocalization stores this exact text under the same rule key for
			// bookings, so a wording change here usually belongs there too.
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Nur Tätigkeiten die zu einem verrechenbaren Projekt gehören können 'Diese Tätigkeit nicht verrechnen' verwenden.";
			target.ValidationRules["APP_ProjectRequired"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ProjectRequired"].ErrorMessage[Lang] = "Es muss ein Projekt ausgewählt werden.";
		}

		/// <summary>
		/// Template queries hold a query, a Python script, a sort order, a display name and an
		/// internal name, and point at a target entity. That entity lists them under
		/// 'Musterabfragen'. Per the permission message, only administrators may change them.
		/// </summary>
		public static void SetTemplateQueryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Musterabfrage";
			target.Properties["APP_Query"].FriendlyName[Lang] = "Abfrage";
			target.Properties["APP_PythonScript"].FriendlyName[Lang] = "Python Script";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Reihenfolge";
			target.Properties["APP_TemplateQueryInvariantFriendlyName"].FriendlyName[Lang] = "Anzeigename";
			target.Properties["APP_TemplateQueryName"].FriendlyName[Lang] = "Name";
			target.Relations["APP_TargetEntity"].FriendlyName[Lang] = "Entität";
			target.Relations["APP_TargetEntity"].BackReferenceFriendlyName[Lang] = "Musterabfragen";
			// The permission's display name is set to its own key string. The error message beside
			// it carries the German text.
			target.Permissions["APP_TemplateQueryPermissionWrite"].FriendlyName[Lang] = "APP_TemplateQueryPermissionWrite";
			target.Permissions["APP_TemplateQueryPermissionWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Musterabfragen verändern.";
		}

		/// <summary>
		/// Timesheet is the largest entity here: times, duration in days and hours, journey data,
		/// billing and rate fields, and six relations to invoice, transport, project, task, user
		/// and weighting. Its eight rule messages cover end after begin on the same day, task and
		/// project consistency, fixed-price rates, NoBilling, break weightings on duration bookings
		/// and closed projects.
		/// </summary>
		public static void SetTimesheetLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Zeitbuchung";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Beginnzeit";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung der Tätigkeit";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Endzeit";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Abweichender Stundensatz";
			target.Properties["APP_HourlyRateBilled"].FriendlyName[Lang] = "Gültiger Stundensatz bei Verrechnung";
			// IsDurationTimesheet marks a booking that records only a duration. The *Actual begin
			// and end labels say they apply to from-to bookings, and the global settings label
			// whether duration bookings are allowed and counted in working time.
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
			// The rate chain ends here. The label names a rate from project or task, and
			// ProjectOrTaskIsBillable likewise combines the billable flags of both levels.
			target.Properties["APP_HourlyRateProjectOrTask"].FriendlyName[Lang] = "Stundensatz aus Projekt oder Tätigkeit";
			target.Properties["APP_ProjectCodeActual"].FriendlyName[Lang] = "Projektcode";
			target.Properties["APP_ProjectOrTaskIsBillable"].FriendlyName[Lang] = "Projekt oder Tätigkeit ist verrechenbar";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Umsatz";
			target.Properties["APP_IsHomeOffice"].FriendlyName[Lang] = "Home-Office";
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
			// The weighting relation points to the working-time weight entity. The IsBreak flag
			// there is what the APP_ValidateBreak message below refers to.
			target.Relations["APP_WorkingTimeWeight"].FriendlyName[Lang] = "Gewichtung";
			target.Relations["APP_WorkingTimeWeight"].BackReferenceFriendlyName[Lang] = "Zeitbuchungen";
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].ErrorMessage[Lang] = "Es kann kein Stundensatz hinterlegt werden, da das zugehörige Projekt ein Fixpreisprojekt ist.";
			target.ValidationRules["APP_ValidateStartEndTime"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateStartEndTime"].ErrorMessage[Lang] = "Die Endzeit muss größer als die Beginnzeit sein.";
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Nur Tätigkeiten die zu einem verrechenbaren Projekt gehören können 'Diese Tätigkeit nicht verrechnen' verwenden.";
			target.ValidationRules["APP_ValidateTaskProjectSet"].FriendlyName[Lang] = string.Empty;
			// Two rules keep task and project consistent. By their messages, choosing a task
			// requires a project, and the task has to belong to that project.
			target.ValidationRules["APP_ValidateTaskProjectSet"].ErrorMessage[Lang] = "Wird eine Tätigkeit ausgewählt, muss ein Projekt ausgewählt werden.";
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].ErrorMessage[Lang] = "Wird eine Tätigkeit ausgewählt, muss sie dem übergeordneten Projekt zugeordnet werden.";
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].ErrorMessage[Lang] = "Beginn- und Endzeit müssen am selben Tag sein.";
			// Per its message, duration bookings may not use a weighting marked as a break. The
			// weighting entity has its own rule under the same key APP_ValidateBreak with a
			// different text, so the two entries are separate.
			target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Dauer-Zeitbuchungen dürfen keine als Pause markierte Arbeitszeitgewichung verwenden.";
			target.ValidationRules["APP_ProjectMustNotBeClosed"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ProjectMustNotBeClosed"].ErrorMessage[Lang] = "Auf abgeschlossene Projekte darf nicht gebucht werden.";
		}

		/// <summary>
		/// A timesheet template stores a titled, ordered timesheet for one user. Both permissions
		/// show their own key as display name, and their messages say only administrators may read
		/// or change other users' templates.
		/// </summary>
		public static void SetTimesheetTemplateLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Musterbuchung";
			target.Properties["APP_TemplateSortOrder"].FriendlyName[Lang] = "Reihenfolge";
			target.Properties["APP_TemplateTitle"].FriendlyName[Lang] = "Titel";
			target.Properties["APP_Timesheet"].FriendlyName[Lang] = "Zeitbuchung";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Musterbuchungen";
			target.Permissions["APP_TimesheetTemplatePermissionRead"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionRead";
			target.Permissions["APP_TimesheetTemplatePermissionRead"].ErrorMessage[Lang] = "Nur Administratoren dürfen Templates anderer Benutzer lesen.";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionWrite";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Templates anderer Benutzer ändern.";
		}

		/// <summary>
		/// Shared UI.Common labels are written first. This method then adds employment dates, the
		/// calculation hourly rate, weekly hours, the department and holiday-calendar relations,
		/// and per-user switches.
		/// </summary>
		public static void SetUserDetailLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
            // Placed before the local assignments so that, for any key both layers set, the local
            // text is the one left in the table.
            UI.Common.DataModel.Localization.Entities_de.SetUserDetailLocalization(target);
			target.Properties["APP_DateOfJoining"].FriendlyName[Lang] = "Eintrittsdatum";
			target.Properties["APP_DateOfSeparation"].FriendlyName[Lang] = "Austrittsdatum";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Kalk. Stundensatz";
			target.Properties["APP_WeeklyHoursOfWork"].FriendlyName[Lang] = "Wochenarbeitszeit [h]";
			target.Relations["APP_Department"].FriendlyName[Lang] = "Abteilung";
			target.Relations["APP_Department"].BackReferenceFriendlyName[Lang] = "Benutzerdetails";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Feiertagskalender";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Benutzer";
			// A per-user switch to skip working-time violation checks, alongside the global daily,
			// weekly and break check switches.
			target.Properties["APP_IgnoreWorkingTimeViolations"].FriendlyName[Lang] = "Arbeitszeitverletzungen nicht prüfen";
            target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Überstunden im Zeitbuchungskalender anzeigen";
            target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Resturlaub im Zeitbuchungskalender anzeigen";
		}

		/// <summary>
		/// Vacation labels use the shared absence layout and add a special-leave flag. Vacation
		/// entitlements are kept in a separate entity that records a number of weeks and the date
		/// they arise.
		/// </summary>
		public static void SetVacationLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Urlaub";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Erster Tag des Urlaubs";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Letzer Tag des Urlaubs";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "Ganztägig";
			target.Properties["APP_SpecialLeave"].FriendlyName[Lang] = "Sonderurlaub";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Dauer [h]";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Urlaube";
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "Das Enddatum muss größer dem Startdatum sein.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Beginnzeit und Endzeit müssen am selben Tag liegen, wenn kein ganztägiger Urlaub erfasst wird.";
		}

		/// <summary>
		/// An entitlement belongs to one user through APP_UserDetail. It records a number of weeks
		/// rather than days, per the 'Anzahl Wochen' label.
		/// </summary>
		public static void SetVacationEntitlementLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Urlaubsanspruch";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Anmerkung";
			target.Properties["APP_NumberOfWeeks"].FriendlyName[Lang] = "Anzahl Wochen";
			target.Properties["APP_VacationEntitlementDate"].FriendlyName[Lang] = "Entstehungsdatum";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Urlaubsanspruch";
		}

		/// <summary>
		/// Weekly hours are entered per weekday with a validity range and a weekly figure, plus a
		/// monthly lump-sum overtime amount and a switch to hide it in the calendar. Each day's
		/// message states the hours must be 0 or more, so a week of 8 hours Monday to Friday and 0
		/// at the weekend lies within all seven stated ranges.
		/// </summary>
		public static void SetWeeklyHoursOfWorkLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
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
			target.Properties["APP_SumHours"].FriendlyName[Lang] = "Wochen-Arbeitsstunden";
            target.Properties["APP_HideLumpSumOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Pauschalierte Überstunden im Zeitbuchungskalender nicht anzeigen";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Wochenarbeitszeit";
			target.ValidationRules["APP_HoursMondayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursMondayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Montag müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Dienstag müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Mittwoch müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursThursdayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursThursdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Donnerstag müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursFridayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursFridayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Freitag müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Samstag müssen größer oder gleich 0 sein.";
			target.ValidationRules["APP_HoursSundayMustBePositive"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_HoursSundayMustBePositive"].ErrorMessage[Lang] = "Die Arbeitsstunden für Sonntag müssen größer oder gleich 0 sein.";
            // The lump-sum overtime message states the same lower bound of 0 as the seven per-day
            // messages above.
            target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].ErrorMessage[Lang] = "Die pauschalierten Überstunden pro Monat müssen größer oder gleich 0 sein.";
		}

		/// <summary>
		/// A weighting has a name, a description, a numeric weight and a break flag. By its two
		/// messages, a weight must be 0 or more, and exactly 0 when the weighting is a break. For
		/// example, 0.5 fits the first message for a normal weighting, while a break with 0.5 is
		/// the case the second message describes.
		/// </summary>
		public static void SetWorkingTimeWeightLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Arbeitszeitgewichtung";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_Weight"].FriendlyName[Lang] = "Gewichtung";
			target.Properties["APP_WorkingTimeWeightName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_IsBreak"].FriendlyName[Lang] = "Pause";
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].FriendlyName[Lang] = string.Empty;
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].ErrorMessage[Lang] = "Die Gewichtung muss größer oder gleich 0 sein.";
            target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Die Gewichtung muss für Pausen 0 sein.";
		}

		/// <summary>
		/// Working-time limits give maximum daily and weekly hours with and without travel time, a
		/// minimum break and the hours after which it applies, info links and a pre-configured
		/// flag. The three ordering messages state: daily without travel &lt;= daily with active
		/// travel &lt;= daily with active and passive travel, and weekly with active travel &lt;=
		/// weekly with all travel. For example, 10, 12 and 13 hours fit the daily order, while 10
		/// and 9 is the case the first of them describes.
		/// </summary>
		public static void SetWorkingTimeLimitLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Höchstarbeitszeit";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_WorkingTimeLimitName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_InfoUrl1"].FriendlyName[Lang] = "Info URL 1";
			target.Properties["APP_InfoUrl2"].FriendlyName[Lang] = "Info URL 2";
			// Two texts refer to this flag. The APP_ValidateValidation message asks for all
			// required parameters only when a limit is not pre-configured, and the permission
			// message refuses deleting pre-configured limits.
			target.Properties["APP_IsPreConfigured"].FriendlyName[Lang] = "Vordefiniert";
			target.Properties["APP_MaxDailyWorkingHours"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag exkl. Reisezeit[h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Tag inkl. aktiver und passiver Reisezeit [h]";
			target.Properties["APP_MaxWeeklyWorkingHours"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Woche inkl. aktiver Reisezeit [h]";
			target.Properties["APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Maximal Arbeitszeit pro Woche inkl. aktiver und passiver Reisezeit [h]";
			// The break length is given in minutes and BreakAfterHours in hours, as the bracketed
			// units show. For example, 30 and 6 read as a 30-minute break after 6 hours.
			target.Properties["APP_MinBreakLengthInMinutes"].FriendlyName[Lang] = "Mindestpausenlänge [m]";
			target.Properties["APP_BreakAfterHours"].FriendlyName[Lang] = "Pause nach [h]";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Höchstarbeitszeiten";
			target.ValidationRules["APP_ValidateValidation"].FriendlyName[Lang] = "Validierung für Höchstarbeitszeit";
			target.ValidationRules["APP_ValidateValidation"].ErrorMessage[Lang] = "Wenn die Höchstarbeitszeit nicht vorkonfiguriert ist müssen alle verpflichteten Konfigurationsparameter eingegeben werden.";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].FriendlyName[Lang] = "Validierung täglicher aktiver Reisezeit";
			// These messages refer to the properties above with the shortened prefix 'Max.' while
			// the labels spell out 'Maximal', so search for both forms when renaming.
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Tag exklusive Reisezeit[h]'";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validierung täglicher aktiver und passiver Reisezeit";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Tag inkl. aktiver und passiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Tag exklusive Reisezeit[h]' und die 'Maximal Arbeitszeit pro Tag inkl. aktiver Reisezeit [h]'";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validierung wöchentlicher aktiver und passiver Reisezeit";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max. Arbeitszeit pro Woche inkl. aktiver und passiver Reisezeit [h]' muss größer oder gleich sein als die 'Max. Arbeitszeit pro Woche inkl. aktiver Reisezeit [h]'";
			target.Permissions["APP_PreventDeletionOfPreConfigured"].ErrorMessage[Lang] = "Vordefinierte Höchstarbeitszeiten dürfen nicht gelöscht werden.";
		}

		/// <summary>
		/// A user note has only a note text.
		/// </summary>
		public static void SetUserNoteSignalLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Benutzernotiz";
			target.Properties["APP_Note"].FriendlyName[Lang] = "Notiz";
		}

		/// <summary>
		/// A parameter entity for assigning timesheets to an existing invoice. It holds only the
		/// invoice relation, labelled with the same 'Ausgangsrechnung' text the timesheet's invoice
		/// relation uses.
		/// </summary>
		public static void SetAssignTimesheetToInvoiceActionParamLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Zu vorhandener Ausgangsrechnung zuordnen";
			target.Relations["APP_Invoice"].FriendlyName[Lang] = "Ausgangsrechnung";
			target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "AssignTimesheetToInvoiceActionParams";
		}
		
		/// <summary>
		/// Stores an invoice-number prefix with the latest sequence number under it. The parameter
		/// entity labelled next takes a prefix and a sequence when a number is set
		/// ('Rechnungsnummer Festlegen'), and the global settings label how prefix and sequence are
		/// structured.
		/// </summary>
		public static void SetInvoiceNumberLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Rechnungsnummer";
			target.Properties["APP_InvoiceNumberPrefix"].FriendlyName[Lang] = "Präfix";
			target.Properties["APP_LatestSequenceNumber"].FriendlyName[Lang] = "Letzte Sequenznummer";
		}

		public static void SetSetInvoiceNumberParameterLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Rechnungsnummer Festlegen";
			target.Properties["APP_InvoiceNumberPrefix"].FriendlyName[Lang] = "Präfix";
			target.Properties["APP_InvoiceSequence"].FriendlyName[Lang] = "Fortlaufende Sequenz";
		}
				
		/// <summary>
		/// The company's own details: address, contact, bank data (institution, BIC, IBAN) and
		/// registration data, plus a country relation. VatID and CommercialRegNumber share their
		/// labels with the customer setter.
		/// </summary>
		public static void SetCompanyLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Gesellschaft";
			target.Properties["APP_CompanyName"].FriendlyName[Lang] = "Firmenname";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Straße";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "PLZ";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Ort";
			target.Properties["APP_Phone"].FriendlyName[Lang] = "Telefonnummer";
			target.Properties["APP_Website"].FriendlyName[Lang] = "Website";
			target.Properties["APP_Email"].FriendlyName[Lang] = "Emailadresse";
			target.Properties["APP_BankingInstitution"].FriendlyName[Lang] = "Bankinstitut";
			target.Properties["APP_BIC"].FriendlyName[Lang] = "BIC";
			target.Properties["APP_IBAN"].FriendlyName[Lang] = "IBAN";
			target.Properties["APP_VatID"].FriendlyName[Lang] = "UID-Nummer";
			target.Properties["APP_CommercialRegNumber"].FriendlyName[Lang] = "Firmenbuchnummer";
			target.Properties["APP_CommercialRegCourt"].FriendlyName[Lang] = "Firmenbuchgericht";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Land";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Gesellschaften";
		}
				
		/// <summary>
		/// Units have a code, a name stored in APP_Description and a hidden flag, and the rule
		/// message makes the name mandatory. Articles and invoice details both relate to units and
		/// list under 'Artikel' and 'Rechnungspositionen'.
		/// </summary>
		public static void SetUnitLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Einheit";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Name";
			target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Ausgeblendet";
			target.ValidationRules["APP_ValidateDescription"].ErrorMessage[Lang] = "Name ist ein Pflichtfeld.";
		}
				
		/// <summary>
		/// Articles carry a price, a VAT rate in percent, a price including VAT, a sort order and a
		/// hidden flag. For example, a price of 100 at a 20 % rate is 120 including VAT, the figure
		/// the 'Preis (inkl. USt)' label names.
		/// </summary>
		public static void SetArticleLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Artikel";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_ArticleName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_ArticleDescription"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Reihenfolge";
			target.Properties["APP_Price"].FriendlyName[Lang] = "Preis";
			target.Properties["APP_VatRate"].FriendlyName[Lang] = "USt [%]";
			target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Ausgeblendet";
			target.Properties["APP_PriceVat"].FriendlyName[Lang] = "Preis (inkl. USt)";
			target.Relations["APP_Unit"].FriendlyName[Lang] = "Einheit";
			target.Relations["APP_Unit"].BackReferenceFriendlyName[Lang] = "Artikel";
			target.ValidationRules["APP_ValidateArticleName"].ErrorMessage[Lang] = "Name ist ein Pflichtfeld.";
			// Per this message, the description is mandatory because it is used in the invoice
			// line. The article is therefore the source of that line's description text.
			target.ValidationRules["APP_ValidateArticleDescription"].ErrorMessage[Lang] = "Beschreibung ist ein Pflichtfeld und wird in der Rechnungsposition verwendet.";
		}
				
		/// <summary>
		/// Invoice lines hold position, description, quantity, price, VAT rate and the amount with
		/// and without VAT. They relate to an invoice, a task and a unit. The invoice lists them
		/// under 'Rechnungspositionen', the same term its line-count label uses.
		/// </summary>
		public static void SetInvoiceDetailLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Rechnungsposition";
			target.Properties["APP_InvoiceDetailPosition"].FriendlyName[Lang] = "Pos.";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
			target.Properties["APP_Quantity"].FriendlyName[Lang] = "Anzahl";
			target.Properties["APP_Price"].FriendlyName[Lang] = "Preis";
			target.Properties["APP_VatRate"].FriendlyName[Lang] = "USt.";
			target.Properties["APP_PriceSum"].FriendlyName[Lang] = "Betrag";
			target.Properties["APP_PriceSumVat"].FriendlyName[Lang] = "Betrag (inkl. USt)";
			target.Relations["APP_Invoice"].FriendlyName[Lang] = "Ausgangsrechnung";
			target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "Rechnungspositionen";
			target.Relations["APP_Task"].FriendlyName[Lang] = "Tätigkeit";
			target.Relations["APP_Task"].BackReferenceFriendlyName[Lang] = "Rechnungspositionen";
			target.Relations["APP_Unit"].FriendlyName[Lang] = "Einheit";
			target.Relations["APP_Unit"].BackReferenceFriendlyName[Lang] = "Rechnungspositionen";
		}
				
		/// <summary>
		/// A parameter entity for choosing an article for an invoice line ('Artikel auswählen'). It
		/// holds only the article relation.
		/// </summary>
		public static void SetSetArticleToInvoiceDetailActionParamLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Artikel auswählen";
			target.Relations["APP_Article"].FriendlyName[Lang] = "Artikel";
			target.Relations["APP_Article"].BackReferenceFriendlyName[Lang] = "SetArticleToInvoiceDetailActionParams";
		}
		
		/// <summary>
		/// Parameters for printing a time report: start date, end date and a format switch. IsPdf
		/// is labelled just 'Format'.
		/// </summary>
		public static void SetPrintTimeReportActionLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target) {
			target.FriendlyName[Lang] = "Stundenzettel drucken";
			target.Properties["APP_StartDate"].FriendlyName[Lang] = "Start";
			target.Properties["APP_EndDate"].FriendlyName[Lang] = "Ende";
			target.Properties["APP_IsPdf"].FriendlyName[Lang] = "Format";
		}
		
		/// <summary>
		/// The entry point. For each entity name, it fetches that entity's localizer from
		/// targetLocalizer.Entities and passes it to the matching setter. Seven entities (calendar
		/// week rule, culture info, the three import entities and the two role entities) are filled
		/// wholly by the shared UI.Common class. Each entity name appears once, so no call
		/// overwrites another's texts, and a new entity needs both a setter and a line here to get
		/// German text.
		/// </summary>
		public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer targetLocalizer) {
			UI.Common.DataModel.Localization.Entities_de.SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
			SetCompensatoryTimeLocalization(targetLocalizer.Entities["APP_CompensatoryTime"]);
			SetCountryLocalization(targetLocalizer.Entities["APP_Country"]);
			SetCreateInvoiceParameterLocalization(targetLocalizer.Entities["APP_CreateInvoiceParameter"]);
			UI.Common.DataModel.Localization.Entities_de.SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
			SetCustomerLocalization(targetLocalizer.Entities["APP_Customer"]);
			SetDepartmentLocalization(targetLocalizer.Entities["APP_Department"]);
			SetFormattingProfileLocalization(targetLocalizer.Entities["APP_FormattingProfile"]);
			SetFormattingProfileColorLocalization(targetLocalizer.Entities["APP_FormattingProfileColor"]);
			// Global settings and user detail go through this file's setters rather than the
			// shared ones directly. Those setters call the shared versions themselves and then add
			// the local entries.
			SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
			UI.Common.DataModel.Localization.Entities_de.SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
			UI.Common.DataModel.Localization.Entities_de.SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
			UI.Common.DataModel.Localization.Entities_de.SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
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
			UI.Common.DataModel.Localization.Entities_de.SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
			UI.Common.DataModel.Localization.Entities_de.SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
			SetVacationLocalization(targetLocalizer.Entities["APP_Vacation"]);
			SetVacationEntitlementLocalization(targetLocalizer.Entities["APP_VacationEntitlement"]);
			SetWeeklyHoursOfWorkLocalization(targetLocalizer.Entities["APP_WeeklyHoursOfWork"]);
			SetWorkingTimeWeightLocalization(targetLocalizer.Entities["APP_WorkingTimeWeight"]);
			SetWorkingTimeLimitLocalization(targetLocalizer.Entities["APP_WorkingTimeLimit"]);
			SetUserNoteSignalLocalization(targetLocalizer.Entities["APP_UserNoteSignal"]);
			// The entity key is APP_PrintTimeReportActionParam while the method name ends in
			// Action. The two are paired only by this call, not by any naming rule.
			SetPrintTimeReportActionLocalization(targetLocalizer.Entities["APP_PrintTimeReportActionParam"]);
			SetAssignTimesheetToInvoiceActionParamLocalization(targetLocalizer.Entities["APP_AssignTimesheetToInvoiceActionParam"]);
			SetInvoiceNumberLocalization(targetLocalizer.Entities["APP_InvoiceNumber"]);
			SetSetInvoiceNumberParameterLocalization(targetLocalizer.Entities["APP_SetInvoiceNumberParameter"]);
			
			// Company, unit, article, invoice detail and the article-selection parameter form the
			// invoicing block. Each setter writes only to the localizer it is given, so the order
			// of these calls does not change the result.
			SetCompanyLocalization(targetLocalizer.Entities["APP_Company"]);
			SetUnitLocalization(targetLocalizer.Entities["APP_Unit"]);
			SetArticleLocalization(targetLocalizer.Entities["APP_Article"]);
			SetInvoiceDetailLocalization(targetLocalizer.Entities["APP_InvoiceDetail"]);
			SetSetArticleToInvoiceDetailActionParamLocalization(targetLocalizer.Entities["APP_SetArticleToInvoiceDetailActionParam"]);
		}
	}
}
