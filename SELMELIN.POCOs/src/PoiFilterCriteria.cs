/*
 * Search criteria for points of interest, gathered into one object and wrapped by
 * PoiMapDataRequest. The fields cover a free-text search, type and segment selections, basic text
 * fields, location text and a latitude/longitude box, financial identifiers, twenty configurable
 * custom filters, survey filters, audit filters and paging.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class PoiFilterCriteria
    {
        public string GenericSearchValue { get; set; }

        /// <summary>
        /// Selections use MultipleChoiceItem&lt;string&gt;, so each entry carries an int Id and a
        /// string ExtraData besides its IsSelected flag.
        /// </summary>
        public List<MultipleChoiceItem<string>> PoiTypesSearch { get; set; }
        public bool SegmentsShowUnrelatedPois { get; set; }
        public bool SegmentsShowColorMarkers { get; set; }
        public int SegmentsPOIBelongType { get; set; }
        public List<MultipleChoiceItem<string>> SegmentsSearch { get; set; }
        public string PoiCode { get; set; }
        public string PoiName { get; set; }
        public List<MultipleChoiceItem<string>> PoiType { get; set; }
        public List<int> Groups { get; set; }
        public string PoiBrand { get; set; }
        public string PoiDescription { get; set; }
        public string PoiPhone { get; set; }
        public string PoiComments { get; set; }
        public string LocationArea { get; set; }
        public string LocationMunicipality { get; set; }
        public string LocationDistrict { get; set; }
        public string LocationPostalCode { get; set; }
        public string LocationAddress { get; set; }

        /// <summary>
        /// The bounding box uses non-nullable decimals, so an unset bound reads as 0 rather than
        /// null and cannot be told apart from a real 0 by these fields alone.
        /// </summary>
        public decimal LocationLatitudeFrom { get; set; }
        public decimal LocationLatitudeTo { get; set; }
        public decimal LocationLongitudeFrom { get; set; }
        public decimal LocationLongitudeTo { get; set; }
        /// <summary>
        /// Nullable, unlike the box bounds, so an unset value stays null.
        /// </summary>
        public int? FinancialAfm { get; set; }
        public string FinancialDoy { get; set; }

        /// <summary>
        /// Each custom filter has a Used flag beside its values: slots 1 to 5 take text, 6 to 10
        /// date ranges, 11 to 15 decimal ranges and 16 to 20 int ranges. Used is a separate bool,
        /// so a slot can carry values while its flag is false.
        /// </summary>
        public bool Custom1Used { get; set; }
        public string Custom1Text { get; set; }
        public bool Custom2Used { get; set; }
        public string Custom2Text { get; set; }
        public bool Custom3Used { get; set; }
        public string Custom3Text { get; set; }
        public bool Custom4Used { get; set; }
        public string Custom4Text { get; set; }
        public bool Custom5Used { get; set; }
        public string Custom5Text { get; set; }
        public bool Custom6Used { get; set; }
        /// <summary>
        /// Date bounds are non-nullable DateTime, so an unset bound is DateTime.MinValue.
        /// </summary>
        public DateTime Custom6DateFrom { get; set; }
        public DateTime Custom6DateTo { get; set; }
        public bool Custom7Used { get; set; }
        public DateTime Custom7DateFrom { get; set; }
        public DateTime Custom7DateTo { get; set; }
        public bool Custom8Used { get; set; }
        public DateTime Custom8DateFrom { get; set; }
        public DateTime Custom8DateTo { get; set; }
        public bool Custom9Used { get; set; }
        public DateTime Custom9DateFrom { get; set; }
        public DateTime Custom9DateTo { get; set; }
        public bool Custom10Used { get; set; }
        public DateTime Custom10DateFrom { get; set; }
        public DateTime Custom10DateTo { get; set; }
        public bool Custom11Used { get; set; }
        /// <summary>
        /// Numeric bounds are nullable, so either end can be null independently of the other.
        /// </summary>
        public decimal? Custom11NumFrom { get; set; }
        public decimal? Custom11NumTo { get; set; }
        public bool Custom12Used { get; set; }
        public decimal? Custom12NumFrom { get; set; }
        public decimal? Custom12NumTo { get; set; }
        public bool Custom13Used { get; set; }
        public decimal? Custom13NumFrom { get; set; }
        public decimal? Custom13NumTo { get; set; }
        public bool Custom14Used { get; set; }
        public decimal? Custom14NumFrom { get; set; }
        public decimal? Custom14NumTo { get; set; }
        public bool Custom15Used { get; set; }
        public decimal? Custom15NumFrom { get; set; }
        public decimal? Custom15NumTo { get; set; }
        public bool Custom16Used { get; set; }
        public int? Custom16IntFrom { get; set; }
        public int? Custom16IntTo { get; set; }
        public bool Custom17Used { get; set; }
        public int? Custom17IntFrom { get; set; }
        public int? Custom17IntTo { get; set; }
        public bool Custom18Used { get; set; }
        public int? Custom18IntFrom { get; set; }
        public int? Custom18IntTo { get; set; }
        public bool Custom19Used { get; set; }
        public int? Custom19IntFrom { get; set; }
        public int? Custom19IntTo { get; set; }
        public bool Custom20Used { get; set; }
        public int? Custom20IntFrom { get; set; }
        public int? Custom20IntTo { get; set; }

        //4. Surveys
        public int SurveyFilterCombinationMethod { get; set; }
        /// <summary>
        /// SurveyFilterCombinationMethod above is a plain int beside this list and defaults to 0.
        /// </summary>
        public List<MultipleChoiceItem<string>> SurveyFilters { get; set; }

        /// <summary>
        /// Audit filters are creation and last-update date ranges (DateTime.MinValue when unset)
        /// plus id lists for creators, last updaters and import methods, which stay null until
        /// assigned.
        /// </summary>
        public DateTime AdvancedPoiCreatedFrom { get; set; }
        public DateTime AdvancedPoiCreatedTo { get; set; }
        public List<int> AdvancedPoiCreator { get; set; }
        public DateTime AdvancedPoiLastUpdateFrom { get; set; }
        public DateTime AdvancedPoiLastUpdateTo { get; set; }
        public List<int> AdvancedPoiLastUpdateUser { get; set; }
        public List<int> AdvancedImportMethod { get; set; }

        /// <summary>
        /// Both paging fields default to 0 when not supplied.
        /// </summary>
        public int ResultPageIndex { get; set; }
        public int ResultPageSize { get; set; }
    }
}
