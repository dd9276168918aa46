/*
 * Lists the kinds of value an import column can take. Default, being first, is the zero value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DaldaVia.Data.DataModel;
using ClosedXML.Excel;
using DaldaVia.Data.Import.Properties;
using DaldaVia.Data.QueryLanguage;
using Newtonsoft.Json;

namespace DaldaVia.Data.Import
{
  public enum ImportColumnType
  {
    Default,
    Boolean,
    Text,
    Numeric,
    Date,
    DateTime,
    Guid
  }
}
