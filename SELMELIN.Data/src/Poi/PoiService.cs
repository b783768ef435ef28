/*
 * Provides the data-layer operations for points of interest (POIs): POI types, POIs, POI groups
 * with their member POIs and users, and the per-company custom-field settings named parametre_1 to
 * parametre_20. Each public method passes its work to one of three repositories, which are either
 * built from a connection string and provider or injected. Most methods catch exceptions, log the
 * message through ErrorHandler.ErrorLog, and return null, false or 0. Read methods build SQL
 * where-clauses as text. ConstructWhereForPois turns a PoiFilterCriteria into one such clause, and
 * SqlText and SqlTextList double the single quotes in text values. Batch methods loop over their
 * single-item versions, and write methods stamp the audit fields (last_user, last_date or
 * last_update, create_user, create_date) before handing the object to a repository.
 */
using Binarytree.Data;
using BTInfra.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Poi
{
    using Poi = SELMELIN.POCOs.Poi;

    public class PoiService
    {
        /// <summary>
        /// Connection string saved by the string-based constructor; the injection constructor
        /// leaves it null.
        /// </summary>
        private string dbconnstr { get; set; }

        /// <summary>
        /// Provider name saved by the string-based constructor; the injection constructor leaves it
        /// null.
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// Repository behind POIs, POI types, POI settings and POI details; the string-based
        /// constructor keys it on "id".
        /// </summary>
        private CompanyPoiRepository PoiRepo { get; set; }

        /// <summary>
        /// Repository behind POI groups, their member rows and their user rows; the string-based
        /// constructor keys it on "company_group_poi_id".
        /// </summary>
        private CompanyPoiGroupRepository PoiGroupRepo { get; set; }

        /// <summary>
        /// Repository used only by GetPoiPageByType to run the clause built by
        /// ConstructWhereForPois.
        /// </summary>
        private SearchPoiRepository SearchPoiRepo { get; set; }

        /// <summary>
        /// All three repositories share the same connection string and provider and differ only in
        /// the key column passed as the third argument.
        /// </summary>
        public PoiService(string dbConnString, string DbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.PoiRepo = new CompanyPoiRepository(dbconnstr, dbprovider, "id");
            this.PoiGroupRepo = new CompanyPoiGroupRepository(dbconnstr, dbprovider, "company_group_poi_id");
            this.SearchPoiRepo = new SearchPoiRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes already-built repositories. The connection fields stay unset, and no shown method
        /// reads them after construction.
        /// </summary>
        public PoiService(CompanyPoiRepository PoiRepo, CompanyPoiGroupRepository PoiGroupRepo, SearchPoiRepository SearchPoiRepo)
        {
            this.PoiRepo = PoiRepo;
            this.PoiGroupRepo = PoiGroupRepo;
            this.SearchPoiRepo = SearchPoiRepo;
        }

        /// <summary>
        /// Inserts a type when its id is 0 and updates it otherwise, after stamping last_user and
        /// last_date. Returns the repository's result, or null when the lookup finds a row with a
        /// different id or an exception occurs.
        /// </summary>
        public PoiType AddUpdatePoiType(PoiType poiType, int person_id, int company_id)
        {
            try
            {
                poiType.last_user = person_id;
                poiType.last_date = DateTime.Now;


                // Looks up the stored type that has the incoming id. The condition below lets the
                // save go ahead when nothing is found or when the found row carries that same id.
                var result = PoiRepo.GePoiTypeByID(poiType.id);

                if (result == null || (result != null && poiType.id == result.id))
                {
                    // New type: create_user comes from CurrentProfile.LoginUser.person_id rather
                    // than the person_id argument, and create_date is set to now before
                    // InsertPoiType.
                    if (poiType.id == 0)
                    {
                        poiType.create_user = CurrentProfile.LoginUser.person_id;
                        poiType.create_date = DateTime.Now;
                        return PoiRepo.InsertPoiType(poiType);
                    }
                    else
                    {
                        return PoiRepo.UpdatePoiType(poiType);
                    }
                }
                else
                {
                    // Reached only when the lookup returns a row whose id differs from the
                    // incoming one.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so callers cannot tell an exception from a refused
                // save; both return null.
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdatePoiType", "");
                return null;
            }
        }

        /// <summary>
        /// Because AddUpdatePoiType catches its own exceptions, a failing item comes back as null
        /// and is dropped. The returned list can therefore be shorter than the input, with
        /// survivors in input order. Null is returned only when the loop itself throws, for example
        /// on a null list.
        /// </summary>
        public List<PoiType> AddUpdatePoiTypes(List<PoiType> poiType, int person_id, int company_id)
        {
            try
            {
                List<PoiType> returnList = new List<PoiType>();

                // This SQLExecute is opened over ConnectionHelpers.GetConnectionInfo() and
                // disposed when the loop ends or throws. It is not passed to AddUpdatePoiType.
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var pt in poiType)
                    {
                        PoiType temp = AddUpdatePoiType(pt, person_id, company_id);

                        if (temp != null)
                        {
                            returnList.Add(temp);
                        }
                    }
                }
                return returnList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdatePoiTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Checks that the type exists before deleting it. Returns false when it is missing or on
        /// an exception, and otherwise returns whatever DeletePoiTypeByID reports.
        /// </summary>
        public bool DeletePoiType(PoiType poiType)
        {
            try
            {
                var result = PoiRepo.GePoiTypeByID(poiType.id);
                if (result != null)
                {
                    return PoiRepo.DeletePoiTypeByID(poiType.id);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoiType", "");
                return false;
            }
        }

        /// <summary>
        /// Stamps the audit fields and hands the object to PoiRepo.Delete without checking that it
        /// exists. Returns 1 on completion and 0 on an exception.
        /// </summary>
        public int DeletePoi(Poi obj, int person_id)
        {
            try
            {
                obj.last_user = person_id;
                obj.last_date = DateTime.Now;
                PoiRepo.Delete(obj);
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoi", "");
                return 0;
            }
        }

        /// <summary>
        /// Returns true whenever no exception occurs, including when no live POI has this id (for
        /// example, one already deleted). False therefore means only that an exception was thrown.
        /// </summary>
        public bool DeletePoiByID(int poi_id, int person_id)
        {
            try
            {
                // Only rows with deleted = false are considered. FirstOrDefault takes the first
                // match, or null when none is found.
                var data = PoiRepo.GetData(" deleted = false and company_poi.id = " + poi_id).FirstOrDefault();

                if (data != null)
                {
                    // The loaded row is stamped with the deleting user and time before it is
                    // passed to Delete, so the repository receives the audit values.
                    data.last_date = DateTime.Now;
                    data.last_user = person_id;
                    PoiRepo.Delete(data);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoiByID", "");
                return false;
            }
        }
        /// <summary>
        /// Inserts the group-membership row only when PoiExistsFromPoiGroupDetail reports that the
        /// pair is absent. A duplicate add still returns 1, so 0 means an exception occurred, not
        /// that the POI was already present.
        /// </summary>
        public int AddPoiInPoiGroup(PoiGroupDetail pgu, int person_id, int company_id)
        {
            try
            {
                if (!PoiGroupRepo.PoiExistsFromPoiGroupDetail(pgu.company_group_poi_id, pgu.poi_id))
                {
                    pgu.last_user = person_id;
                    pgu.last_update = DateTime.Now;
                    pgu.create_user = person_id;
                    pgu.create_date = DateTime.Now;
                    // company_id is taken from the argument, overriding any value already on the
                    // incoming row.
                    pgu.company_id = company_id;
                    PoiGroupRepo.InsertPoiInPoiGroup(pgu);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddPoiInPoiGroup", "");
                return 0;
            }
        }

        /// <summary>
        /// The 0 returned by AddPoiInPoiGroup on failure is ignored, so this returns true even when
        /// items fail. False comes only from an exception outside the per-item call, such as a null
        /// list.
        /// </summary>
        public bool AddPoisInPoiGroup(List<PoiGroupDetail> PoisToAdd, int person_id, int company_id)
        {
            try
            {
                foreach (var poi in PoisToAdd)
                {
                    AddPoiInPoiGroup(poi, person_id, company_id);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddPoisInPoiGroup", "");
                return false;
            }
        }


        /// <summary>
        /// Saves a group after checking for an id clash within the company. A new group (id 0) is
        /// refused with null when a non-deleted group of the company already uses the same code.
        /// Example: an existing group with code "A" and is_deleted false blocks a new "A", but if
        /// that group is deleted the insert goes ahead.
        /// </summary>
        public PoiGroup AddUpdatePoiGroup(PoiGroup poiGroup, int company_id, int person_id)
        {
            try
            {
                // Fetches groups of this company whose id equals the incoming one. For a new group
                // this asks for id 0.
                List<PoiGroup> result = PoiGroupRepo.GetData(" company_id = " + company_id + " and company_group_poi_id = " + poiGroup.company_group_poi_id).ToList();

                // Goes ahead when there is no match, or exactly one match with the same id. Two or
                // more rows with that id lead to null.
                if (result.Count == 0 || (result.Count == 1 && poiGroup.company_group_poi_id == result[0].company_group_poi_id))
                {
                    poiGroup.last_user = person_id;
                    poiGroup.last_update = DateTime.Now;

                    if (poiGroup.company_group_poi_id == 0)
                    {
                        poiGroup.create_user = person_id;
                        poiGroup.create_date = DateTime.Now;

                        // The result variable is reused to hold every group of the company,
                        // deleted ones included, for the code check below.
                        result = PoiGroupRepo.GetData(" company_id = " + company_id).ToList();

                        foreach (var group in result)
                        {
                            // Codes are compared with C# string equality, which is case-sensitive:
                            // "a" and "A" do not clash.
                            if (poiGroup.code == group.code && !group.is_deleted)
                            {
                                return null;
                            }
                        }

                        return PoiGroupRepo.Insert(poiGroup);
                    }
                    else
                    {
                        return PoiGroupRepo.Update(poiGroup);
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdatePoiGroup", "");
                return null;
            }
        }

        /// <summary>
        /// Note the parameter order company_id, person_id, which is the reverse of
        /// AddUpdatePoiTypes. Groups that are refused or fail come back as null and are left out of
        /// the returned list.
        /// </summary>
        public List<PoiGroup> AddUpdatePoiGroups(List<PoiGroup> poiGroup, int company_id, int person_id)
        {
            try
            {
                List<PoiGroup> returnList = new List<PoiGroup>();

                foreach (var group in poiGroup)
                {
                    PoiGroup temp = AddUpdatePoiGroup(group, company_id, person_id);

                    if (temp != null)
                    {
                        returnList.Add(temp);
                    }
                }

                return returnList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdatePoiGroups", "");
                return null;
            }
        }

        /// <summary>
        /// Returns 1 when a group with id 0 is passed (nothing stored yet) or when the deletion
        /// runs. Returns 0 when the group still has a user record or an exception occurs.
        /// </summary>
        public int DeletePoiGroup(PoiGroup obj, int company_id, int person_id)
        {
            try
            {
                if (obj.company_group_poi_id == 0)
                {
                    return 1;
                }
                else
                {
                    // A group is deleted only when GetPoiGroupUserByGroupID finds no user row
                    // linked to it.
                    if (PoiGroupRepo.GetPoiGroupUserByGroupID(obj.company_group_poi_id) == null)
                    {
                        obj.last_update = DateTime.Now;
                        obj.last_user = person_id;
                        PoiGroupRepo.Delete(obj);
                    }
                    else
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoiGroup", "");
                return 0;
            }
        }

        public List<PoiType> GetPoiTypes(int companyID)
        {
            try
            {
                return PoiRepo.GePoiTypes(companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Uses the repository's parameterised overload: the anonymous object supplies company_id
        /// for the :company_id placeholder. The condition names only company_id and has no deleted
        /// filter.
        /// </summary>
        public List<PoiGroup> GetPoiGroups(int comapnyID)
        {
            try
            {
                return PoiGroupRepo.GetData(new { company_id = comapnyID }, "company_id = :company_id").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiGroups", "");
                return null;
            }
        }

        public List<Poi> GetPois(int companyID)
        {
            try
            {
                var result = new List<Poi>();

                // Only non-deleted POIs of the company are read. The empty list created above is
                // replaced by this result.
                result = PoiRepo.GetData(" deleted = false and company_poi.company_id = " + companyID).ToList();
                return result.ToList<Poi>();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPois", "");
                return null;
            }
        }


        /// <summary>
        /// Inserts when id is 0 and updates otherwise, returning the repository's result. Only
        /// last_user is always set; no date fields are assigned here, so whatever dates obj carries
        /// are passed on.
        /// </summary>
        public Poi SavePoi(Poi obj, int personID, int companyID)
        {
            try
            {
                obj.last_user = personID;
                if (obj.id == 0)
                {
                    // sys_origin is the column matched by the AdvancedImportMethod filter in
                    // ConstructWhereForPois; POIs created through this method are stored with 0.
                    obj.sys_origin = 0;
                    obj.company_id = companyID;
                    obj.create_user = personID;

                    obj = PoiRepo.Insert(obj);
                }
                else
                {
                    // An update keeps whatever company_id and create_user the caller's object
                    // already holds.
                    obj = PoiRepo.Update(obj);
                }
                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:SavePoi", "");
                return null;
            }
        }

        /// <summary>
        /// Updates each setting one at a time and returns the same list instance. If one update
        /// throws, null is returned, and this method does not roll back the settings already
        /// updated.
        /// </summary>
        public List<PoiSettings> SavePoiSettings(List<PoiSettings> settings)
        {
            try
            {
                foreach (PoiSettings ps in settings)
                {
                    PoiRepo.UpdatePoiSetting(ps);
                }
                return settings;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:SavePoiSettings", "");
                return null;
            }
        }


        /// <summary>
        /// Returns one page of a company's non-deleted POIs, filtered by type and description, as
        /// list items. The item's id holds the type, idPlus the POI id, code the latitude text,
        /// description the longitude text and descriptionPlus the description.
        /// </summary>
        public List<Generic_ListItemCustom> GetPoiByType(int Company_ID, string poiTypesCommaSep, string genericSearchTerm = "", int pageIndex = 0, int pageSize = 1000)
        {
            try
            {
                List<Generic_ListItemCustom> data = new List<Generic_ListItemCustom>();
                // Loaded once so each POI's image path can be looked up in memory instead of per
                // row.
                List<PoiType> poiTypes = PoiRepo.GePoiTypes(Company_ID);

                string where = @" company_poi.company_id = " + Company_ID + @" and deleted = false ";

                // The literal "''" (an empty quoted list) counts as no type filter. SqlTextList
                // turns " a ,'b'" into "'a','b'".
                if (!string.IsNullOrWhiteSpace(poiTypesCommaSep) && poiTypesCommaSep != "''")
                {
                    where += @" and company_poi.type in(" + SqlTextList(poiTypesCommaSep) + ")";
                }
                // Both the column and the term are lowercased, so the description match ignores
                // case and matches anywhere in the text.
                if (!string.IsNullOrWhiteSpace(genericSearchTerm))
                {
                    where += @" and lower(company_poi.description) like '%" + SqlText(genericSearchTerm.ToLower()) + "%'";
                }


                // Example: pageIndex 2 with pageSize 50 gives " limit 50 offset 100". pageIndex 0,
                // or any negative value, gives just " limit 50".
                string pagingText = (pageIndex > 0) ? " limit " + pageSize + " offset " + (pageIndex * pageSize) : " limit " + pageSize;

                // Ordering by id before limit and offset keeps page boundaries stable between
                // calls.
                foreach (Poi item in PoiRepo.GetData(where + " order by id " + pagingText).ToList())
                {
                    Generic_ListItemCustom gi = new Generic_ListItemCustom();
                    gi.id = item.type;
                    gi.idPlus = item.id; //poi id

                    gi.code = item.latitude.ToString();
                    gi.description = item.longitude.ToString();
                    gi.descriptionPlus = item.description;

                    // POIs with type 0 or below get no image path.
                    if (item.type > 0)
                    {
                        gi.imagepath = poiTypes.Where(x => x.id == item.type).FirstOrDefault().image_path;
                    }
                    data.Add(gi);
                }

                return data.ToList();
            }
            catch (Exception ex)
            {
                // Errors are logged under the label "Data:PoiManager:Poi", which GetPoiByGroup
                // also uses.
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:Poi", "");
                return null;
            }
        }

        /// <summary>
        /// Loads every POI matching the filter through SearchPoiRepo, sorts them by address in
        /// memory, and slices out the requested page. It fills PoiMapData with the page's markers,
        /// totals and paging flags. When the filter sets no condition, no query runs, and the
        /// result carries only what PoiMapData's constructor provides.
        /// </summary>
        public PoiMapData GetPoiPageByType(int Company_ID, string poiIconsBasePath, int pageIndex = 0, int pageSize = 1000, PoiFilterCriteria filter = null)
        {
            try
            {
                PoiMapData poiMapData = new PoiMapData();

                List<Poi> pois = null;
                // The filter object is read directly, and its GenericSearchValue becomes the
                // description search term.
                string where = ConstructWhereForPois(Company_ID, filter.GenericSearchValue, filter);

                if (!string.IsNullOrWhiteSpace(where))
                {
                    List<PoiType> poiTypes = PoiRepo.GePoiTypes(Company_ID);

                    // The database's order by id is superseded by the address sort below. Paging
                    // happens in memory, after all matches have been loaded.
                    pois = SearchPoiRepo.GetData(where + " order by id").ToList();

                    // The count of all filtered matches, taken before paging.
                    int numberOfPois = pois.Count;

                    if (pageIndex > 0)
                    {
                        // Example: pageIndex 2 with pageSize 100 skips 200 address-sorted POIs and
                        // takes the next 100.
                        pois = pois.OrderBy(x => x.address).Skip(pageIndex * pageSize).Take(pageSize).ToList();
                    }
                    else
                    {
                        pois = pois.OrderBy(x => x.address).Take(pageSize).ToList();
                    }

                    poiMapData.PageIndex = pageIndex;
                    poiMapData.PageSize = pageSize;

                    // A separate count over all of the company's non-deleted POIs, ignoring the
                    // filter.
                    poiMapData.TotalPoisNumber = PoiRepo.GetTotalCount(" company_id = " + Company_ID + " and deleted = false");
                    poiMapData.TotalPoisInMapNumber = numberOfPois;
                    // Ceiling division: 250 matches with pageSize 100 gives (250 + 99) / 100 = 3
                    // pages. A pageSize of 0 throws DivideByZeroException here, which the catch
                    // turns into null.
                    poiMapData.TotalPages = (poiMapData.TotalPoisInMapNumber + poiMapData.PageSize - 1) / poiMapData.PageSize;

                    // šī vērtību liekšana nepieciešama, lai strādātu ar AW paginatoru (ja lapu skaits lielāks par vienu, tad ir vēl lapas, kuras ielādēt)
                    if (poiMapData.TotalPages - 1 > poiMapData.PageIndex)
                    {
                        // Example: with 3 total pages, PageIndex 1 gives 2 > 1, so true; PageIndex
                        // 2 gives 2 > 2, so false.
                        poiMapData.HasMorePages = true;
                    }
                    else
                    {
                        poiMapData.HasMorePages = false;
                    }

                    //ja ir izvēlēti segmenti (un jāparāda krāsainie marķieri) par pamatu tiek ņemta ikona no izvēlētā segmenta (jo katram segmentam ir piešķirta viena ikona)
                    if (filter.SegmentsShowColorMarkers && filter.SegmentsSearch.Where(s => s.IsSelected).Count() > 0)
                    {
                        foreach (var p in pois)
                        {
                            // Each marker is built from the POI, the company's type list, the icon
                            // base path and the POI's parametre_14 value.
                            var poiMarker = new PoiMarker(p, poiTypes, poiIconsBasePath, p.parametre_14);

                            // parametre_12 holds the segment id matched against SegmentsSearch.
                            // POIs in no selected segment, which appear when
                            // SegmentsShowUnrelatedPois is on, keep the icon chosen by PoiMarker.
                            if (filter.SegmentsSearch.Where(s => s.Id == p.parametre_12 && s.IsSelected).Count() > 0)
                            {
                                // Repeats the same match to take the first selected segment's
                                // Icon.
                                var poisegmenticon = filter.SegmentsSearch.Where(s => s.Id == p.parametre_12 && s.IsSelected).Select(s => s.Icon).FirstOrDefault();
                                poiMarker.icon = poisegmenticon;
                            }

                            poiMapData.Pois.Add(poiMarker);
                        }
                    }
                    else
                    {
                        foreach (var p in pois)
                        {
                            // No segment colouring is requested, so every marker keeps its
                            // PoiMarker icon.
                            var poiMarker = new PoiMarker(p, poiTypes, poiIconsBasePath, p.parametre_14);
                            poiMapData.Pois.Add(poiMarker);
                        }
                    }
                }

                return poiMapData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiPageByType", "");
                return null;
            }
        }

        /// <summary>
        /// Metode veido SQL where, pamatojoties uz padotajiem filtrēšanas parametriem
        /// </summary>
        /// <param name="Company_ID">Kompānijas id</param>
        /// <param name="genericSearchTerm">meklēšanas termina vērtība, ja izmanto vienkāršo meklēšanas lauku</param>
        /// <param name="filter">detalizētā meklēšanas in filter objekts ar visām iespējamām meklēšanas vērtībām</param>
        /// <returns>Parametros padotajie filtri salikti where nosacījumu rēveidā</returns>
        public string ConstructWhereForPois(int Company_ID, string genericSearchTerm = "", PoiFilterCriteria filter = null)
        {
            // Each active filter adds its own " and ..." condition to this string. Only when at
            // least one was added is the company and deleted prefix put in front, so with no
            // filters at all the result is empty even though Company_ID is given. Example:
            // Company_ID 5 and PoiCode "A1" give " company_poi.company_id = 5 and deleted = false
            // and company_poi.code like '%A1%'".
            string where = string.Empty;
            string poitypes = string.Empty;


            #region Filter based searches

            //Poi types selected
            if (filter.PoiTypesSearch != null)
            {
                // Only types marked IsSelected contribute. Each id is wrapped in quotes and the
                // ids are joined with commas.
                if (filter.PoiTypesSearch.Where(t => t.IsSelected).Count() > 0)
                {
                    poitypes = String.Join(",", filter.PoiTypesSearch.Where(t => t.IsSelected).Select(i => "'" + i.Id + "'").ToList<string>());

                    //if there was any issues with types containing stray quotes ( type = 'd'' )
                    if (poitypes.Contains("\'"))
                    {
                        // Every single quote is removed, leaving bare values. Example: ids 3 and 7
                        // become "'3','7'" and then "3,7".
                        poitypes = poitypes.Replace("\'", "");
                    }

                    // After quote stripping, a list that is empty or whitespace adds no type
                    // condition.
                    if (!string.IsNullOrWhiteSpace(poitypes) && poitypes != "''")
                    {
                        where += @" and company_poi.type in(" + poitypes + ")";
                    }
                }
            }

            //filter textbox in poi search page
            if (!string.IsNullOrWhiteSpace(genericSearchTerm))
            {
                where += @" and lower(company_poi.description) like '%" + SqlText(genericSearchTerm.ToLower()) + "%'";
            }

            // Code, phone and postal code are matched case-sensitively. Most other text filters
            // lowercase both sides.
            if (!string.IsNullOrWhiteSpace(filter.PoiCode))
            {
                where += @" and company_poi.code like '%" + SqlText(filter.PoiCode) + "%'";
            }

            if (!string.IsNullOrWhiteSpace(filter.PoiName))
            {
                where += @" and LOWER(company_poi.name) like '%" + SqlText(filter.PoiName.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.PoiBrand))
            {
                where += @" and LOWER(company_poi.brand) like '%" + SqlText(filter.PoiBrand.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.PoiDescription))
            {
                where += @" and LOWER(company_poi.description) like '%" + SqlText(filter.PoiDescription.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.PoiPhone))
            {
                where += @" and company_poi.phone like '%" + SqlText(filter.PoiPhone) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.PoiComments))
            {
                where += @" and LOWER(company_poi.comments) like '%" + SqlText(filter.PoiComments.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.LocationArea))
            {
                where += @" and LOWER(company_poi.area) like '%" + SqlText(filter.LocationArea.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.LocationMunicipality))
            {
                where += @" and LOWER(company_poi.municipality) like '%" + SqlText(filter.LocationMunicipality.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.LocationDistrict))
            {
                where += @" and LOWER(company_poi.district) like '%" + SqlText(filter.LocationDistrict.ToLower()) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.LocationPostalCode))
            {
                where += @" and company_poi.postal_code like '%" + SqlText(filter.LocationPostalCode) + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.LocationAddress))
            {
                where += @" and LOWER(company_poi.address) like '%" + SqlText(filter.LocationAddress.ToLower()) + "%'";
            }
            // The number goes into the like pattern without quotes or SqlText, so 123 matches any
            // afm whose text contains 123.
            if (filter.FinancialAfm > 0 && filter.FinancialAfm != null)
            {
                where += @" and company_poi.afm like '%" + filter.FinancialAfm + "%'";
            }
            if (!string.IsNullOrWhiteSpace(filter.FinancialDoy))
            {
                where += @" and LOWER(company_poi.doy) like '%" + SqlText(filter.FinancialDoy.ToLower()) + "%'";
            }

            // Custom text fields 1 to 5 apply only when the matching CustomNUsed flag is true and
            // the text is not blank.
            if (filter.Custom1Used && !string.IsNullOrWhiteSpace(filter.Custom1Text))
            {
                where += @" and LOWER(company_poi.parametre_1) like '%" + SqlText(filter.Custom1Text.ToLower()) + "%'";
            }
            if (filter.Custom2Used && !string.IsNullOrWhiteSpace(filter.Custom2Text))
            {
                where += @" and LOWER(company_poi.parametre_2) like '%" + SqlText(filter.Custom2Text.ToLower()) + "%'";
            }
            if (filter.Custom3Used && !string.IsNullOrWhiteSpace(filter.Custom3Text))
            {
                where += @" and LOWER(company_poi.parametre_3) like '%" + SqlText(filter.Custom3Text.ToLower()) + "%'";
            }
            if (filter.Custom4Used && !string.IsNullOrWhiteSpace(filter.Custom4Text))
            {
                where += @" and LOWER(company_poi.parametre_4) like '%" + SqlText(filter.Custom4Text.ToLower()) + "%'";
            }
            if (filter.Custom5Used && !string.IsNullOrWhiteSpace(filter.Custom5Text))
            {
                where += @" and LOWER(company_poi.parametre_5) like '%" + SqlText(filter.Custom5Text.ToLower()) + "%'";
            }

            // Custom fields 6 to 10 are date ranges. DateTime.MinValue means the bound is unset,
            // and a set bound is written in the round-trip ISO 8601 "o" format inside quotes.
            if (filter.Custom6Used && filter.Custom6DateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_6 >= '" + filter.Custom6DateFrom.ToString("o") + "'";
            }
            if (filter.Custom6Used && filter.Custom6DateTo > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_6 <= '" + filter.Custom6DateTo.ToString("o") + "'";
            }

            if (filter.Custom7Used && filter.Custom7DateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_7 >= '" + filter.Custom7DateFrom.ToString("o") + "'";
            }
            if (filter.Custom7Used && filter.Custom7DateTo > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_7 <= '" + filter.Custom7DateTo.ToString("o") + "'";
            }

            if (filter.Custom8Used && filter.Custom8DateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_8 >= '" + filter.Custom8DateFrom.ToString("o") + "'";
            }
            if (filter.Custom8Used && filter.Custom8DateTo > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_8 <= '" + filter.Custom8DateTo.ToString("o") + "'";
            }

            if (filter.Custom9Used && filter.Custom9DateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_9 >= '" + filter.Custom9DateFrom.ToString("o") + "'";
            }
            if (filter.Custom9Used && filter.Custom9DateTo > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_9 <= '" + filter.Custom9DateTo.ToString("o") + "'";
            }

            if (filter.Custom10Used && filter.Custom10DateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_10 >= '" + filter.Custom10DateFrom.ToString("o") + "'";
            }
            if (filter.Custom10Used && filter.Custom10DateTo > DateTime.MinValue)
            {
                where += @" and company_poi.parametre_10 <= '" + filter.Custom10DateTo.ToString("o") + "'";
            }

            // Custom fields 11 to 15 take nullable numeric bounds. Each bound applies on its own,
            // so giving only NumFrom yields an open-ended range.
            if (filter.Custom11Used && filter.Custom11NumFrom.HasValue)
            {
                where += @" and company_poi.parametre_11 >= " + filter.Custom11NumFrom;
            }
            if (filter.Custom11Used && filter.Custom11NumTo.HasValue)
            {
                where += @" and company_poi.parametre_11 <= " + filter.Custom11NumTo;
            }

            if (filter.Custom12Used && filter.Custom12NumFrom.HasValue)
            {
                where += @" and company_poi.parametre_12 >= " + filter.Custom12NumFrom;
            }
            if (filter.Custom12Used && filter.Custom12NumTo.HasValue)
            {
                where += @" and company_poi.parametre_12 <= " + filter.Custom12NumTo;
            }

            if (filter.Custom13Used && filter.Custom13NumFrom.HasValue)
            {
                where += @" and company_poi.parametre_13 >= " + filter.Custom13NumFrom;
            }
            if (filter.Custom13Used && filter.Custom13NumTo.HasValue)
            {
                where += @" and company_poi.parametre_13 <= " + filter.Custom13NumTo;
            }

            if (filter.Custom14Used && filter.Custom14NumFrom.HasValue)
            {
                where += @" and company_poi.parametre_14 >= " + filter.Custom14NumFrom;
            }
            if (filter.Custom14Used && filter.Custom14NumTo.HasValue)
            {
                where += @" and company_poi.parametre_14 <= " + filter.Custom14NumTo;
            }

            if (filter.Custom15Used && filter.Custom15NumFrom.HasValue)
            {
                where += @" and company_poi.parametre_15 >= " + filter.Custom15NumFrom;
            }
            if (filter.Custom15Used && filter.Custom15NumTo.HasValue)
            {
                where += @" and company_poi.parametre_15 <= " + filter.Custom15NumTo;
            }

            // Custom fields 16 to 20 take integer bounds, compared to null rather than through
            // HasValue, but with the same effect.
            if (filter.Custom16Used && filter.Custom16IntFrom != null)
            {
                where += @" and company_poi.parametre_16 >= " + filter.Custom16IntFrom;
            }
            if (filter.Custom16Used && filter.Custom16IntTo != null)
            {
                where += @" and company_poi.parametre_16 <= " + filter.Custom16IntTo;
            }

            if (filter.Custom17Used && filter.Custom17IntFrom != null)
            {
                where += @" and company_poi.parametre_17 >= " + filter.Custom17IntFrom;
            }
            if (filter.Custom17Used && filter.Custom17IntTo != null)
            {
                where += @" and company_poi.parametre_17 <= " + filter.Custom17IntTo;
            }

            if (filter.Custom18Used && filter.Custom18IntFrom != null)
            {
                where += @" and company_poi.parametre_18 >= " + filter.Custom18IntFrom;
            }
            if (filter.Custom18Used && filter.Custom18IntTo != null)
            {
                where += @" and company_poi.parametre_18 <= " + filter.Custom18IntTo;
            }

            if (filter.Custom19Used && filter.Custom19IntFrom != null)
            {
                where += @" and company_poi.parametre_19 >= " + filter.Custom19IntFrom;
            }
            if (filter.Custom19Used && filter.Custom19IntTo != null)
            {
                where += @" and company_poi.parametre_19 <= " + filter.Custom19IntTo;
            }

            if (filter.Custom20Used && filter.Custom20IntFrom != null)
            {
                where += @" and company_poi.parametre_20 >= " + filter.Custom20IntFrom;
            }
            if (filter.Custom20Used && filter.Custom20IntTo != null)
            {
                where += @" and company_poi.parametre_20 <= " + filter.Custom20IntTo;
            }

            // The creation and last-update date ranges need no Used flag. Any bound later than
            // DateTime.MinValue applies.
            if (filter.AdvancedPoiCreatedFrom > DateTime.MinValue)
            {
                where += @" and company_poi.create_date >= '" + filter.AdvancedPoiCreatedFrom.ToString("o") + "'";
            }
            if (filter.AdvancedPoiCreatedTo > DateTime.MinValue)
            {
                where += @" and company_poi.create_date <= '" + filter.AdvancedPoiCreatedTo.ToString("o") + "'";
            }

            if (filter.AdvancedPoiLastUpdateFrom > DateTime.MinValue)
            {
                where += @" and company_poi.last_date >= '" + filter.AdvancedPoiLastUpdateFrom.ToString("o") + "'";
            }
            if (filter.AdvancedPoiLastUpdateTo > DateTime.MinValue)
            {
                where += @" and company_poi.last_date <= '" + filter.AdvancedPoiLastUpdateTo.ToString("o") + "'";
            }

            // The creator ids are joined as bare integers into an in list. A null or empty list
            // adds nothing.
            if (filter.AdvancedPoiCreator != null && filter.AdvancedPoiCreator.Count > 0)
            {
                where += @" and company_poi.create_user in (" + String.Join<int>(",", filter.AdvancedPoiCreator) + ")";
            }

            if (filter.AdvancedPoiLastUpdateUser != null && filter.AdvancedPoiLastUpdateUser.Count > 0)
            {
                where += @" and company_poi.last_user in (" + String.Join<int>(",", filter.AdvancedPoiLastUpdateUser) + ")";
            }

            // Matches sys_origin, which SavePoi sets to 0 for POIs it creates.
            if (filter.AdvancedImportMethod != null && filter.AdvancedImportMethod.Count > 0)
            {
                where += @" and company_poi.sys_origin in (" + String.Join<int>(",", filter.AdvancedImportMethod) + ")";
            }
            #endregion

            // Selected segment ids are quoted and joined the same way as types. The quotes are
            // then stripped below, leaving a bare comma list.
            string zoneIdInUrl = String.Join(",", filter.SegmentsSearch.Where(t => t.IsSelected).Select(i => "'" + i.Id + "'").ToList<string>());

            //if there were issues with types containing stray quotes ( type = 'd'' )
            if (zoneIdInUrl.Contains("\'"))
            {
                zoneIdInUrl = zoneIdInUrl.Replace("\'", "");
            }

            // The segment restriction on parametre_12 is applied only when POIs outside the
            // selected segments are to be hidden.
            if (!filter.SegmentsShowUnrelatedPois && !string.IsNullOrWhiteSpace(zoneIdInUrl))
            {
                where += @" and company_poi.parametre_12 in (" + zoneIdInUrl + ") ";
            }

            // This condition names company_group_poi_detail, so the query that receives the clause
            // must expose that table. GetPoiPageByType sends it to SearchPoiRepo.
            if (filter.Groups != null && filter.Groups.Count > 0)
            {
                string groupIdsSep = string.Join(",", filter.Groups);
                where += string.Format(" and company_group_poi_detail.company_group_poi_id in ({0})", groupIdsSep);
            }

            // Example: an empty where stays empty. " and x" becomes " company_poi.company_id = 5
            // and deleted = false  and x".
            if (!string.IsNullOrWhiteSpace(where))
            {
                where = " company_poi.company_id = " + Company_ID + @" and deleted = false " + where;
            }

            return where;
        }

        /// <summary>
        /// Returns the company's non-deleted POIs belonging to one group, optionally filtered by
        /// type, in address-sorted pages of 8000. If the group has no member rows, no id condition
        /// is added, so every POI of the company matching the type filter is returned.
        /// </summary>
        public List<Generic_ListItemCustom> GetPoiByGroup(int group_id, int Company_ID, string type, string html = "", int index = 0)
        {
            try
            {
                List<Generic_ListItemCustom> data = new List<Generic_ListItemCustom>();
                List<Poi> pois = null;
                List<PoiType> poiTypes = PoiRepo.GePoiTypes(Company_ID);

                // The group's member rows supply the POI ids used in the in list below.
                List<PoiGroupDetail> gDetails = PoiGroupRepo.GePoiGroupDetailsByGroupID(group_id);
                List<int> groupPoiIDS = new List<int>();

                foreach (PoiGroupDetail gdet in gDetails)
                {
                    groupPoiIDS.Add(gdet.poi_id);
                }

                string where = @" company_poi.company_id = " + Company_ID + @" and deleted = false ";

                if (!string.IsNullOrWhiteSpace(type) && type != "''")
                {
                    where += @" and company_poi.type in(" + SqlTextList(type) + ")";
                }

                // Example: members 4 and 9 give " and company_poi.id in (4,9)". The trailing comma
                // from the loop is trimmed before the closing parenthesis.
                if (groupPoiIDS.Count > 0)
                {
                    where += @" and company_poi.id in (";

                    foreach (int cgpi in groupPoiIDS)
                    {
                        where += cgpi + ",";
                    }

                    where = where.TrimEnd(',');
                    where += @")";
                }

                pois = PoiRepo.GetData(where + " order by company_poi.id").ToList();

                // The page size is fixed at 8000: index 1 skips 8000 rows and takes the next 8000.
                // Paging happens in memory after the full load.
                if (index > 0)
                {
                    pois = pois.OrderBy(x => x.address).Skip(index * 8000).Take(8000).ToList();
                }
                else
                {
                    pois = pois.OrderBy(x => x.address).Take(8000).ToList();
                }

                foreach (Poi item in pois)
                {
                    Generic_ListItemCustom gi = new Generic_ListItemCustom();

                    gi.id = item.type;
                    gi.idPlus = item.id;  //poi id

                    gi.code = item.latitude.ToString();
                    gi.description = item.longitude.ToString();
                    gi.descriptionPlus = item.description;

                    // Type 0 or below gets no image path, the same as in GetPoiByType.
                    if (item.type > 0)
                    {
                        gi.imagepath = poiTypes.Where(x => x.id == item.type).FirstOrDefault().image_path;
                    }

                    data.Add(gi);
                }

                return data.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:Poi", "");
                return null;
            }
        }

        /// <summary>
        /// Works like GetPoiByGroup, with one addition: the html argument also restricts POIs to
        /// descriptions containing it, ignoring case.
        /// </summary>
        public List<Generic_ListItemCustom> GetPoiByGroupAndFilters(int group_id, int Company_ID, string type, string html = "", int index = 0)
        {
            try
            {
                List<Generic_ListItemCustom> data = new List<Generic_ListItemCustom>();
                List<Poi> pois = null;

                List<PoiType> poiTypes = PoiRepo.GePoiTypes(Company_ID);

                List<PoiGroupDetail> gDetails = PoiGroupRepo.GePoiGroupDetailsByGroupID(group_id);
                List<int> groupPoiIDS = new List<int>();

                foreach (PoiGroupDetail gdet in gDetails)
                {
                    groupPoiIDS.Add(gdet.poi_id);
                }

                string where = @" company_poi.company_id = " + Company_ID + @" and deleted = false ";

                if (!string.IsNullOrWhiteSpace(type) && type != "''")
                {
                    where += @" and company_poi.type in(" + SqlTextList(type) + ")";
                }

                // html is used as the description search text, lowercased and with its quotes
                // doubled by SqlText.
                if (!string.IsNullOrWhiteSpace(html))
                {
                    where += @" and lower(company_poi.description) like '%" + SqlText(html.ToLower()) + "%'";
                }

                // As in GetPoiByGroup, a group with no members adds no id condition.
                if (groupPoiIDS.Count > 0)
                {
                    where += @" and company_poi.id in (";

                    foreach (int cgpi in groupPoiIDS)
                    {
                        where += cgpi + ",";
                    }

                    where = where.TrimEnd(',');
                    where += @")";
                }

                pois = PoiRepo.GetData(where + " order by company_poi.id").ToList();

                // Uses the same fixed 8000-row in-memory paging after the address sort.
                if (index > 0)
                {
                    pois = pois.OrderBy(x => x.address).Skip(index * 8000).Take(8000).ToList();
                }
                else
                {
                    pois = pois.OrderBy(x => x.address).Take(8000).ToList();
                }

                foreach (Poi item in pois)
                {
                    Generic_ListItemCustom gi = new Generic_ListItemCustom();

                    gi.id = item.type;
                    gi.idPlus = item.id;  //poi id

                    gi.code = item.latitude.ToString();
                    gi.description = item.longitude.ToString();
                    gi.descriptionPlus = item.description;

                    if (item.type > 0)
                    {
                        gi.imagepath = poiTypes.Where(x => x.id == item.type).FirstOrDefault().image_path;
                    }

                    data.Add(gi);
                }

                return data.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:Poi", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the given path unchanged when the repository call completes, and null on an
        /// exception.
        /// </summary>
        public string ChangeImageInPoiType(string image_path, int poi_type_id, int markerid, int person_id)
        {
            try
            {
                PoiRepo.UpdateImageInPoiType(image_path, poi_type_id, markerid, person_id);
                return image_path;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:ChangeImageInPoiType", "");
                return null;
            }
        }

        public List<PoiSettings> GetPoiSettings(int company_id)
        {
            try
            {
                // Settings are returned sorted by id.
                return PoiRepo.GePoiSettings(company_id).OrderBy(x => x.id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiSettings", "");
                return null;
            }
        }

        public List<PoiSettings> GetActivePoiSettings(int company_id)
        {
            try
            {
                return PoiRepo.GetActivePoiSettings(company_id);
            }
            catch (Exception ex)
            {
                // Errors here are logged under the GetPoiSettings label.
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiSettings", "");
                return null;
            }
        }

        /// <summary>
        /// Inserts 20 inactive settings rows, parametre_1 through parametre_20 (i runs from 1 to
        /// 20), each with an empty field name. An exception stops the loop without undoing earlier
        /// inserts, and nothing is returned to signal it.
        /// </summary>
        public void InsertDefaultPoiSettings(int company_id)
        {
            try
            {
                // One PoiSettings object is reused for every insert, with all four fields
                // reassigned on each pass.
                PoiSettings ps = new PoiSettings();
                for (int i = 1; i < 21; i++)
                {
                    ps.company_id = company_id;
                    ps.parametre_field = "parametre_" + i;
                    ps.active = false;
                    ps.field_name = string.Empty;
                    PoiRepo.InsertPoiSetting(ps);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:InsertDefaultPoiSettings", "");
            }
        }

        /// <summary>
        /// Method builds the export column names, using the names from the active PoiSettings for the custom fields
        /// </summary>
        /// <param name="pois">Pois being exported</param>
        /// <param name="company_id">Company id whose poi settings are used</param>
        /// <returns>List of Column names</returns>
        public List<string> OverrideColumnNames(List<Poi> pois, int company_id)
        {
            // This method has no try/catch. If GetActivePoiSettings returns null after its own
            // error, the ps.Any call below throws ArgumentNullException to the caller.
            var ps = GetActivePoiSettings(company_id);
            List<string> columnNames = new List<string>();
            //add default column names
            columnNames.Add(nameof(Poi.address));
            // The result is always 29 names: nine fixed property names followed by twenty
            // custom-field names, in this order.
            columnNames.Add(nameof(Poi.description));
            columnNames.Add(nameof(Poi.phone));
            columnNames.Add(nameof(Poi.afm));
            columnNames.Add(nameof(Poi.doy));
            columnNames.Add(nameof(Poi.aware));
            columnNames.Add(nameof(Poi.type_name));
            columnNames.Add(nameof(Poi.latitude));
            columnNames.Add(nameof(Poi.longitude));

            // Example: an active setting for parametre_3 named "Region" makes the twelfth column
            // "Region". With no active setting for parametre_4, the thirteenth column stays
            // "parametre_4".
            for (int i = 1; i < 21; i++)
            {
                //if there is a new name for field parametre_X , change column name
                if (ps.Any(x => x.parametre_field == "parametre_" + i))
                {
                    // If several active settings name the same field, the first one returned is
                    // used.
                    PoiSettings itemToUse = ps.Where(x => x.parametre_field == "parametre_" + i).FirstOrDefault();
                    columnNames.Add(itemToUse.field_name);
                }
                else
                {
                    columnNames.Add("parametre_" + i);
                }
            }
            return columnNames;
        }

        /// <summary>
        /// Copies the view into a new PoiGroupUser and looks up the stored row by
        /// company_group_poi_user. If none is found it inserts; if the stored key matches it
        /// updates; otherwise it returns null. The returned view is the input object; after an
        /// insert it carries the new key.
        /// </summary>
        public PoiGroupUserView AddUpdateUserInGroupPoi(PoiGroupUserView pguv, int person_id, int company_id)
        {
            try
            {
                PoiGroupUser poiGroupUserResult;

                PoiGroupUser poiGroupUser = new PoiGroupUser();
                poiGroupUser.user_id = pguv.person_id;
                poiGroupUser.company_group_poi = pguv.company_group_poi;
                poiGroupUser.company_id = pguv.company_id;
                poiGroupUser.last_update = DateTime.Now;
                poiGroupUser.last_user = person_id;

                // A key of 0 or one not in the store yields null here and leads to an insert.
                poiGroupUserResult = PoiGroupRepo.GetPoiGroupUserByID(pguv.company_group_poi_user);

                if (poiGroupUserResult == null)
                {
                    poiGroupUser.create_user = person_id;
                    poiGroupUser.create_date = DateTime.Now;
                    poiGroupUser = PoiGroupRepo.InsertUserToPoiGroup(poiGroupUser);
                    // The key assigned by the insert is copied back so the caller can refer to the
                    // new row.
                    pguv.company_group_poi_user = poiGroupUser.company_group_poi_user;
                    return pguv;
                }
                else if (poiGroupUserResult != null && pguv.company_group_poi_user == poiGroupUserResult.company_group_poi_user)
                {
                    // An update keeps the original creator and creation time from the stored row
                    // instead of stamping new ones.
                    poiGroupUser.create_date = poiGroupUserResult.create_date;
                    poiGroupUser.create_user = poiGroupUserResult.create_user;
                    poiGroupUser.company_group_poi_user = poiGroupUserResult.company_group_poi_user;
                    poiGroupUser = PoiGroupRepo.UpdateUserToPoiGroup(poiGroupUser);
                    return pguv;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdateUserInGroupPoi", "");
                return null;
            }
        }

        public List<PoiGroupUserView> AddUpdateUsersInGroupPoi(List<PoiGroupUserView> pguv, int person_id, int company_id)
        {
            try
            {
                // Keeps only the first entry per person_id. Example: entries for persons 5, 5 and
                // 8 lead to two saves.
                pguv = pguv.GroupBy(i => i.person_id).Select(g => g.First()).ToList();

                List<PoiGroupUserView> returnList = new List<PoiGroupUserView>();

                // As in AddUpdatePoiTypes, this SQLExecute is opened and disposed around the loop
                // but not passed to the per-item method.
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (PoiGroupUserView poiGroupUser in pguv)
                    {
                        PoiGroupUserView temp = AddUpdateUserInGroupPoi(poiGroupUser, person_id, company_id);

                        if (temp != null)
                        {
                            returnList.Add(temp);
                        }
                    }
                }
                return returnList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdateUsersInGroupPoi", "");
                return null;
            }
        }

        /// <summary>
        /// Marks the stored user row deleted and passes it to DeleteUserToPoiGroup. Returns false
        /// when it is already deleted, and also on an exception, which is logged under the
        /// DeletePoiType label.
        /// </summary>
        public bool DeleteUserInGroupPoi(PoiGroupUser pguv, int person_id)
        {
            try
            {
                // The stored row is reloaded by its key, so only the key of the passed object is
                // used.
                PoiGroupUser poiGroupUser = PoiGroupRepo.GetPoiGroupUserByID(pguv.company_group_poi_user);

                if (!poiGroupUser.is_deleted)
                {
                    poiGroupUser.is_deleted = true;
                    poiGroupUser.last_update = DateTime.Now;
                    poiGroupUser.last_user = person_id;

                    PoiGroupRepo.DeleteUserToPoiGroup(poiGroupUser);
                    return true;
                }
                else { return false; }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoiType", "");
                return false;
            }
        }

        //--------------------------------------------POI------------POI------------POI------------------
        public PoiGroupPoiView AddUpdatePoiInGroupPoi(PoiGroupPoiView pgpv, int person_id)
        {
            try
            {
                PoiGroupDetail poiGroupPoiDetailResult;

                // Mirrors AddUpdateUserInGroupPoi for member POIs: it inserts when the detail id
                // is not found, updates when the stored detail id matches, and otherwise returns
                // null. Unlike AddPoiInPoiGroup, the insert path does not check whether the POI is
                // already in the group.
                PoiGroupDetail poiGroupPoiDetail = new PoiGroupDetail();
                poiGroupPoiDetail.poi_id = pgpv.poi_id;
                poiGroupPoiDetail.company_group_poi_id = pgpv.company_group_poi_id;
                poiGroupPoiDetail.company_id = pgpv.company_id;
                poiGroupPoiDetail.last_update = DateTime.Now;
                poiGroupPoiDetail.last_user = person_id;

                poiGroupPoiDetailResult = PoiGroupRepo.GePoiGroupPoiDetailsID(pgpv.company_group_poi_detail_id);

                if (poiGroupPoiDetailResult == null)
                {
                    poiGroupPoiDetail.create_user = person_id;
                    poiGroupPoiDetail.create_date = DateTime.Now;
                    poiGroupPoiDetail = PoiGroupRepo.InsertPoiToPoiGroup(poiGroupPoiDetail);
                    // The detail id assigned by the insert is copied into the view that is
                    // returned.
                    pgpv.company_group_poi_detail_id = poiGroupPoiDetail.company_group_poi_detail_id;
                    return pgpv;
                }
                else if (poiGroupPoiDetailResult != null && pgpv.company_group_poi_detail_id == poiGroupPoiDetailResult.company_group_poi_detail_id)
                {
                    // An update keeps the stored creator and creation time.
                    poiGroupPoiDetail.create_date = poiGroupPoiDetailResult.create_date;
                    poiGroupPoiDetail.create_user = poiGroupPoiDetailResult.create_user;
                    poiGroupPoiDetail.company_group_poi_detail_id = poiGroupPoiDetailResult.company_group_poi_detail_id;
                    poiGroupPoiDetail = PoiGroupRepo.UpdatePoiToPoiGroup(poiGroupPoiDetail);
                    return pgpv;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:AddUpdatePoiInGroupPoi", "");
                return null;
            }
        }

        public List<PoiGroupPoiView> AddUpdatePoisInGroupPoi(List<PoiGroupPoiView> pgpv, int person_id)
        {
            try
            {
                // Keeps only the first entry per poi_id, so a POI listed twice is saved once.
                pgpv = pgpv.GroupBy(i => i.poi_id).Select(g => g.First()).ToList();

                List<PoiGroupPoiView> returnList = new List<PoiGroupPoiView>();


                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (PoiGroupPoiView pguv in pgpv)
                    {
                        PoiGroupPoiView temp = AddUpdatePoiInGroupPoi(pguv, person_id);

                        if (temp != null)
                        {
                            returnList.Add(temp);
                        }
                    }
                }
                return returnList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:AddUpdatePoisInGroupPoi", "");
                return null;
            }
        }


        /// <summary>
        /// Marks the stored member row deleted and passes it to DeletePoiToPoiGroup. Unlike
        /// DeleteUserInGroupPoi, a row that is already deleted is processed again and still returns
        /// true.
        /// </summary>
        public bool DeletePoiInGroupPoi(PoiGroupDetail pgpv, int person_id)
        {
            try
            {
                PoiGroupDetail poiGroupPoiDetail = PoiGroupRepo.GePoiGroupPoiDetailsID(pgpv.company_group_poi_detail_id);

                if (poiGroupPoiDetail != null)
                {
                    poiGroupPoiDetail.is_deleted = true;
                    poiGroupPoiDetail.last_update = DateTime.Now;
                    poiGroupPoiDetail.last_user = person_id;

                    PoiGroupRepo.DeletePoiToPoiGroup(poiGroupPoiDetail);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoiGroupDetail", "");
                return false;
            }
        }

        public bool DeletePoisInGroupPoi(List<PoiGroupDetail> PoisToRemove, int person_id)
        {
            try
            {
                // The per-item results are ignored, so true is returned even when items were not
                // found or failed.
                foreach (var poi in PoisToRemove)
                {
                    DeletePoiInGroupPoi(poi, person_id);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:DeletePoisInGroupPoi", "");
                return false;
            }
        }

        public PoiDetail GetPoiDetailByID(int poi_id)
        {
            try
            {
                return PoiRepo.GetPoiDetailByID(poi_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiService:GetPoiDetailByID", "");
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted literal the caller wraps
        /// around it. Example: O'Brien becomes O''Brien. A null value returns null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        private static string SqlTextList(string commaSeparated)
        {
            // Splits on commas, trims spaces and then outer quotes from each item, escapes it, and
            // re-quotes it. Example: " a ,'b',c'd" becomes "'a','b','c''d'". A null argument
            // throws, which is why callers check IsNullOrWhiteSpace first.
            return string.Join(",", commaSeparated.Split(',').Select(v => "'" + SqlText(v.Trim().Trim('\'')) + "'"));
        }
    }
}
