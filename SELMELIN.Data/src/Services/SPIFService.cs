/*
 * Backs the data side of SPIF work: paged header search, read and soft delete of headers, reward
 * and scale upkeep, reward views and totals, target lookups for users, roles, stores, groups and
 * areas, the category, group, family, scope and type lookups, and a staged import path. Some
 * methods go through repository objects that the constructor builds once from the connection
 * string and provider. Others open a fresh SQLExecute per call from
 * ConnectionHelpers.GetConnectionInfo(), not from the stored string. Outside the import region,
 * failures are caught, logged through ErrorHandler with a method tag, and turned into null, false
 * or an empty default, so callers must check the result. The import methods pass exceptions on to
 * the caller.
 */
#region using

using Newtonsoft.Json;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.SpifNew;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Resources;
using System.Web;
using System.Drawing;
using System.IO;
using SELMELIN.POCOs.SPIFNew;
using SELMELIN.Data.Data_POCOS.SpifNew;
using Binarytree.Data.Extenders;
#endregion

namespace SELMELIN.Data.Services
{
    public class SPIFService
    {
        #region   ..{global_properties}..

        /// <summary>
        /// Entity context given to the constructor; in this class it is only read to build the
        /// CompanyManager in GetSpifRelatedUsers.
        /// </summary>
        private SELMELIN.Data.Entity.ApplicationDbContext db { get; set; }
        /// <summary>
        /// Connection string and provider are kept only so the constructor can hand them to each
        /// repository.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Built in the constructor from the same context that is stored in db.
        /// </summary>
        public AuthorizationManager authManager { get; set; }
        /// <summary>
        /// Each repository below is built with the same connection string and provider plus the
        /// name of its key column; all use "id" except the status repository.
        /// </summary>
        private SELMELIN.Data.Repositories.SPIFNew.SPIFCategoryRepository spifCategoryRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFGroupRepository spifGroupRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFScopeRepository spifScopeRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFTypeRepository spifTypeRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFFamilyRepository spifFamilyRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFStatusRepository spifStatusRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFHeaderRepository spifHeaderRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFScaleRepository spifScaleRepository { get; set; }
        private SELMELIN.Data.Repositories.SPIFNew.SPIFRewardRepository spifRewardRepository { get; set; }


        #endregion
        #region   ..{properties}..

        /// <summary>
        /// Used only by the methods in the Import region.
        /// </summary>
        private SELMELIN.Data.Repositories.SPIFNew.SPIFImportStageRepository spifImportStageRepository { get; set; }

        #endregion

        #region   ..{constructors}..

        /// <summary>
        /// The repositories are created eagerly, so one service instance carries all of them for
        /// its whole lifetime, whichever methods are called.
        /// </summary>
        public SPIFService(string dbConnString, string dbProvider, SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            authManager = new AuthorizationManager(dbCtx);
            spifCategoryRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFCategoryRepository(dbconnstr, dbprovider, "id");
            spifGroupRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFGroupRepository(dbconnstr, dbprovider, "id");
            spifScopeRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFScopeRepository(dbconnstr, dbprovider, "id");
            spifTypeRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFTypeRepository(dbconnstr, dbprovider, "id");
            spifFamilyRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFFamilyRepository(dbconnstr, dbprovider, "id");
            // The status table is keyed by status_id rather than id, so this repository gets that
            // column name.
            spifStatusRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFStatusRepository(dbconnstr, dbprovider, "status_id");
            spifHeaderRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFHeaderRepository(dbconnstr, dbprovider, "id");
            spifScaleRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFScaleRepository(dbconnstr, dbprovider, "id");
            spifRewardRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFRewardRepository(dbconnstr, dbprovider, "id");
            spifImportStageRepository = new SELMELIN.Data.Repositories.SPIFNew.SPIFImportStageRepository(dbconnstr, dbprovider, "id");
            db = dbCtx;
        }

        #endregion

        #region   ..{methods}..

        /// <summary>
        /// Turns the caller's folder filter into a status filter, adds company and deleted-flag
        /// filters, chooses a sort, converts the paging strings to numbers and runs one paged
        /// select over SPFHeader. Any failure, such as a missing folder filter or non-numeric
        /// paging text, is logged and yields null.
        /// </summary>
        public object SearchSPIFs(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {

                // A filter with key "folder" is required: if none exists, FirstOrDefault gives
                // null, the .value access throws, and the method returns null through the catch.
                int status = Convert.ToInt32(Paging.filter.FirstOrDefault(f => f.key == "folder").value);

                // Renames the folder node in place so it filters the status column; this changes
                // the PagingQuery object that the caller passed in.
                Paging.filter.FirstOrDefault(f => f.key == "folder").key = "status";

                // After the rename this always finds the node, so the value is rewritten from the
                // parsed int: for example "007" becomes 7 and is stored back as "7".
                if (Paging.filter.Any(f => f.key == "status"))
                {
                    Paging.filter.FirstOrDefault(f => f.key == "status").type = "int";
                    Paging.filter.FirstOrDefault(f => f.key == "status").value = status.ToString();
                }
                // The company restriction comes from CurrentProfile.LoginUser.company, so results
                // are scoped to the profile in the current context whatever filters the client
                // sent.
                Paging.filter.Add(new FilterNode
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });
                // Hides rows soft-deleted by DeleteSpif, which sets is_deleted to true instead of
                // removing them.
                Paging.filter.Add(new FilterNode
                {
                    key = "is_deleted",
                    mark = "equals",
                    value = "false"
                });
                // The default sort is id descending, newest first; the initializer overrides the
                // key and direction given to the constructor.
                List<Binarytree.Data.Extenders.SortNode> sort = new List<Binarytree.Data.Extenders.SortNode>
                {
                    new Binarytree.Data.Extenders.SortNode("", Binarytree.Data.Enums.dbSortDirection.ASC)
                    {
                        key = "id",
                        order = Binarytree.Data.Enums.dbSortDirection.DESC
                    }
                };
               
                // A client sort field is used only if it matches an SPFHeader property name,
                // ignoring case. Any other name keeps the id-descending default, and a null
                // sortField throws inside ToString and ends in the catch.
                if (Paging.sortField.ToString().Trim().Length > 0 && IsHeaderColumn(Paging.sortField))
                {
                    sort = new List<Binarytree.Data.Extenders.SortNode>()
                    {
                        new Binarytree.Data.Extenders.SortNode("", Binarytree.Data.Enums.dbSortDirection.ASC)
                        {
                            // Any sortOrder other than "desc" in any letter case falls back to
                            // ascending.
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESC : Binarytree.Data.Enums.dbSortDirection.ASC
                        }
                    };
                };
                // The paging values are strings, so int.Parse throws on blank or non-numeric text
                // and the method returns null. A totalPages of "0" or below becomes 1. Only key,
                // mark and value are copied into the library filter nodes; the "int" type set on
                // the status node is not carried over.
                Binarytree.Data.Extenders.PagingExtender ExtendedPaging = new Binarytree.Data.Extenders.PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // JSONResult starts as an ExpandoObject but is replaced by whatever Select
                // returns, so the Folder assignment below binds at run time against that returned
                // object.
                dynamic JSONResult = new ExpandoObject();
                // Each call opens its own SQLExecute and disposes it when the block ends, so no
                // connection is held between calls.
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    JSONResult = SQLExec.Select<SPFHeader>(ExtendedPaging.GetExtender<SPFHeader>(Binarytree.Data.Enums.dbType.PostgreSQL), false);
                }
                // Echoes the parsed folder number back so the caller can tell which folder the
                // page belongs to.
                JSONResult.Folder = status;
                return JSONResult;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with an empty detail field, so the stack
                // trace is not recorded.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:SearchSPIFs", "");
                return null;
            }
        }


        /// <summary>
        /// Guards the sort field by reflecting over SPFHeader's public properties; for example
        /// "LAST_UPDATE" matches the last_update property used by DeleteSpif, while a name with no
        /// matching property returns false.
        /// </summary>
        private static bool IsHeaderColumn(string name)
        {
            return typeof(SPFHeader).GetProperties()
                .Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Soft delete: loads the live header, stamps who changed it and when, sets is_deleted and
        /// writes it back. It returns true even when no live row matched, for example an unknown or
        /// already deleted id, and false only when an exception occurs.
        /// </summary>
        public bool DeleteSpif(int spif_id, int person_id)
        {
            try
            {
                SPFHeader spif = new SPFHeader();

                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Passing true makes Select return a single SPFHeader rather than a paged
                    // result; the id is an int, so the concatenated WHERE text is always a plain
                    // number.
                    spif = SQLExec.Select<SPFHeader>(new Binarytree.Data.Extenders.QueryExtender
                    {
                        Where = " is_deleted = false and id = " + spif_id
                    }, true);

                    // A null result means there is no live row with that id, so the update is
                    // skipped.
                    if (spif != null)
                    {
                        // The audit fields are set before Update so the same write records the
                        // deletion and its author.
                        spif.last_update = DateTime.Now;
                        spif.last_user = person_id;
                        spif.is_deleted = true;
                        SQLExec.Update(spif);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:DeleteSpif", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the live header for the id, or null when none matches. Because the variable
        /// starts as an empty SPFHeader, an exception returns that empty object rather than null.
        /// </summary>
        public SPFHeader GetSpif(int spif_id)

        {
            // This placeholder is what the final return hands back when Select throws before
            // assigning.
            SPFHeader spif = new SPFHeader();

            try
            {
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    spif = SQLExec.Select<SPFHeader>(new Binarytree.Data.Extenders.QueryExtender
                    {
                        Where = " is_deleted = false and id = " + spif_id
                    }, true);
                }
                // On success this returns Select's result directly, which is null when no row has
                // that id and is_deleted false.
                return spif;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:GetSpif", "");
            }

            return spif;
        }


        /// <summary>
        /// Reads a header's reward rows through the reward repository. A failure is logged and an
        /// empty list comes back, so callers cannot tell "no rewards" from "lookup failed".
        /// </summary>
        public List<SPFReward> GetRewards(int spif_id)

        {
            List<SPFReward> list = new List<SPFReward>();

            try
            {
                list = spifRewardRepository.GetRewards(spif_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:GetSpif", "");
            }

            return list;
        }
        
        /// <summary>
        /// Saves the header and everything in the view model through the repository's transaction
        /// method. Both a null result and an exception are logged and reported as null.
        /// </summary>
        public SpifVM SaveSpif(SpifVM spifDto, int person_id , int company_id)
        {
            try
            {
                spifDto = spifHeaderRepository.SaveSpifTransaction(spifDto, person_id , company_id);                
                // A null result is turned into an exception so that it is logged with the company
                // id, the same way as a real failure.
                if (spifDto == null)
                    throw new Exception("Scorecard null after SaveScorecard::SPIFService.SaveScorecard");
                return spifDto;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:SaveSpif", "CompanyID: " + company_id);
                return null;
            }
        }

       

        /// <summary>
        /// Passes the status change straight to the header repository; false means either the
        /// repository reported failure or an exception was logged.
        /// </summary>
        public bool UpdateSpifStatus(int spif_id , int status, int company_id, int person_id)
        {
            try
            {
                return spifHeaderRepository.UpdateSpifStatus(spif_id , status , company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:spifHeaderRepository:UpdateSpif", "ID: " + spif_id);
                return false;
            }
        }

        /// <summary>
        /// Builds the member list for one store: it finds the store by code, loads the store's
        /// people, keeps those whose role_id is among the given company roles, and attaches each
        /// person's thumbnail as base64, or a placeholder image when they have none. Any failure
        /// returns null.
        /// </summary>
        public List<SpifMemberInfoDto> GetSpifRelatedUsers(string storeCode , int company_id,List<CompanyRole> allCompanyRoles)
        {
            try
            {
                
                // CompanyManager is built on the service's shared entity context for this call
                // only.
                CompanyManager companyManager = new CompanyManager(db);
                List<SpifMemberInfoDto> result = new List<SpifMemberInfoDto>();
                // Get Company Store
                CompanyStore _CurrentStore = companyManager.GetCompanyStoreByCode(storeCode, company_id);
                // If no store matches the code, _CurrentStore is null, this line throws, and the
                // method returns null.
                List<PersonDTO> storePersons = companyManager.GetProfilePersonsByStore(company_id, _CurrentStore.store_id,true);   
                // An empty allCompanyRoles list leaves no role ids, so no person passes the filter
                // and the result is empty.
                var relatedRoleIDs = allCompanyRoles.Select(x => x.role_id).ToList();
                PersonImage thumbnailbase64;
                string EmtyAvatarImg = string.Empty;
                // The placeholder is read from the web application's Images folder through
                // HttpContext.Current, so this works only inside an ASP.NET request; a missing
                // file makes Image.FromFile throw, which leads to a null result.
                Image EmtyAvatarIconImg = Image.FromFile(HttpContext.Current.Server.MapPath("~/Images/empty_avatar_icon.jpg"));
                if (EmtyAvatarIconImg != null)
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        // Saving with RawFormat keeps the file's own encoding, so the base64 text
                        // holds the same image type as the file on disk.
                        EmtyAvatarIconImg.Save(m, EmtyAvatarIconImg.RawFormat);
                        EmtyAvatarImg = Convert.ToBase64String(m.ToArray());
                    }
                }
                // The placeholder is encoded once before the loop and reused for every person
                // without a stored image.
                foreach (PersonDTO person in storePersons.Where(x=> relatedRoleIDs.Contains(x.role_id)).ToList())
                {
                    // A null image from the profile lookup selects the placeholder below instead
                    // of the person's thumbnail.
                    thumbnailbase64 = ProfileRepo.PersonImage(person.username);
                    // person_description puts the last name before the first name, separated by
                    // one space.
                    result.Add(new SpifMemberInfoDto
                    {
                        person_id = person.person_id,
                        person_name = person.first_name,
                        person_surname = person.last_name,
                        person_description = string.Format("{0} {1}", person.last_name, person.first_name),
                        employee_code = person.employee_code,
                        image_thumbnail_b64 = thumbnailbase64 != null ? Convert.ToBase64String(thumbnailbase64.image_thumbnail) : EmtyAvatarImg,
                        role_id = person.role_id
                    });
                }

                

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIDService:GetSpifRelatedUsers", "");
                return null;
            }
        }

        #region SPIF V2
        /// <summary>
        /// Returns the reward-view rows for one company and entity. The ids are ints, so the
        /// interpolated SQL contains only digits there.
        /// </summary>
        public List<SpifRewardDto> getSpifViewRewards(int company_id, int entity_id)
        {
            try
            {
                // string.Format receives the already interpolated text as its format string, so
                // literal braces added to this SQL would make it throw a FormatException; the same
                // holds for every SQL string built this way below.
                string sql = string.Format($@"
                    select * from public.spf_spif_rewards_view where company_id ={company_id} and entity_id={entity_id};
                    ");
                List<SpifRewardDto> list = new List<SpifRewardDto>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifRewardDto>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFService:getSpifViewRewards", "CompanyID: " + company_id + " |entity_id: " + entity_id);
                return null;
            }
        }
        /// <summary>
        /// Loads icon data for the given reward type codes, ordered by the table's order column.
        /// For example [1, 4, 7] becomes "in (1,4,7)"; an empty list produces "in ()", which
        /// PostgreSQL rejects, so the method logs it and returns null.
        /// </summary>
        public List<SpifRewardTypeDto> getSpifRewardTypes(List<int> reward_type_ids)
        {
            try
            {
                // code is aliased to reward_type_id so it maps onto the DTO property, and "order"
                // is double-quoted because ORDER is a reserved word in SQL.
                string sql = string.Format($@"
                    select code as reward_type_id, icon_small_path , icon_small_color  from public.spf_sys_reward_type where code  in ({string.Join(",",reward_type_ids)}) order by ""order"" ;
                    ");
                List<SpifRewardTypeDto> list = new List<SpifRewardTypeDto>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifRewardTypeDto>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFService:getSpifRewardTypes", "");
                return null;
            }
        }
        /// <summary>
        /// Regroups the flat view rows into one entry per spif_id, each holding its reward rows,
        /// and lifts the header fields from the group's first row. For example rows with spif_id 5,
        /// 5 and 9 give two entries, 5 with two rewards and 9 with one. A null argument throws and
        /// returns null.
        /// </summary>
        public List<SpifRewardsDto> getSpifRewards(List<SpifRewardDto> list)
        {
            try
            {
                List<SpifRewardsDto> rewardsList = new List<SpifRewardsDto>();
                List<SpifRewardDto> rewards = new List<SpifRewardDto>();
                
                // GroupBy keeps the order in which each spif_id first appears, and keeps row order
                // inside each group, so the first row of a group is the earliest one in the input.
                foreach (var t in list.GroupBy(x => x.spif_id))
                {
                    var result = new SpifRewardsDto { spif_id = t.Key };
                    // A new list per group keeps each entry's Rewards separate from the others.
                    rewards = new List<SpifRewardDto>();
                    foreach (var rew in t)
                    {
                        // Each row is copied into a new DTO, and only the properties listed here
                        // are carried over.
                        rewards.Add(new SpifRewardDto
                        {
                            value = rew.value,
                            reward_type_id = rew.reward_type_id,
                            code = rew.code,
                            description = rew.description,
                            end_date = rew.end_date,
                            entity_id = rew.entity_id,
                            finalize_date = rew.finalize_date,
                            frontend_visible_end_date = rew.frontend_visible_end_date,
                            spif_id = rew.spif_id,
                            start_date = rew.start_date,
                            status = rew.status,
                            title = rew.title
                        });
                    }
                    result.Rewards = rewards;
                    rewardsList.Add(result);
                }
                // A group always has at least one row, so FirstOrDefault here yields the group's
                // first reward and the header fields come from that row.
                foreach (var rew in rewardsList)
                {
                    rew.title = rew.Rewards.FirstOrDefault()?.title;
                    rew.description = rew.Rewards.FirstOrDefault()?.description;
                    rew.code = rew.Rewards.FirstOrDefault()?.code;
                    rew.end_date = rew.Rewards.FirstOrDefault()?.end_date;
                    rew.start_date = rew.Rewards.FirstOrDefault()?.start_date;
                    rew.finalize_date = rew.Rewards.FirstOrDefault()?.finalize_date;
                    rew.frontend_visible_end_date = rew.Rewards.FirstOrDefault()?.frontend_visible_end_date;
                    // When the first row's status is null the entry gets 0; otherwise it takes
                    // that row's status.
                    rew.status =  rew.Rewards.FirstOrDefault()?.status == null ? 0 : rew.Rewards.FirstOrDefault().status;
                }
                return rewardsList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFService:getSpifRewards", "");
                return null;
            }
        }
        /// <summary>
        /// Sums reward values per reward type for one company and entity; for example rows of type
        /// 1 worth 10 and 5 and a row of type 2 worth 3 give totals 15 for type 1 and 3 for type 2.
        /// </summary>
        public List<SpifRewardTotalDto> getSpifRewardTotals(int company_id, int entity_id)
        {
            try
            {
                string sql = string.Format($@"
                    select sum(ssrv.value) as total_value ,ssrv.reward_type_id from public.spf_spif_rewards_view ssrv
                    where ssrv.company_id={company_id} and ssrv.entity_id ={entity_id}
                    group by ssrv.reward_type_id
                    ");
                List<SpifRewardTotalDto> list = new List<SpifRewardTotalDto>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifRewardTotalDto>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFService:getSpifRewardTotals", "CompanyID: " + company_id + " |entity_id: " + entity_id);
                return null;
            }
        }
        
        /// <summary>
        /// Inserts the scale when its id is 0 and updates it otherwise. The company id is applied
        /// only on insert, so an update keeps the company already stored on the record.
        /// </summary>
        public SPFRewardScale AddUpdateSpifScale(SPFRewardScale spifDTO,int personID,int companyID)
        {
            SPFRewardScale dto = new SPFRewardScale();
            try
            {
                spifDTO.last_user = personID;
                // The value 0 marks a scale that has not yet been stored, and only that case sets
                // the creator, company and create date.
                if (spifDTO.id == 0)
                {
                    spifDTO.create_user = personID;
                    spifDTO.company_id = companyID;
                    spifDTO.create_date = DateTime.Now;
                    spifDTO.create_user = personID;
                    dto = spifScaleRepository.Insert(spifDTO);
                }
                else
                {
                    // Only updates set last_update in this method; the insert path leaves it as
                    // the caller sent it.
                    spifDTO.last_update = DateTime.Now;
                    dto = spifScaleRepository.Update(spifDTO);
                }
                return dto;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSpifScale", "SPFRewardScale: " + dto);
                return null;
            }
        }
        /// <summary>
        /// Makes sure the scale's reward row exists and carries the current type, comment and
        /// limit, then saves the scale and returns it with those three reward fields copied on. The
        /// reward is saved first because the scale needs the reward's id.
        /// </summary>
        public SPFRewardScale AddUpdateSpifRewardScale(SPFRewardScale spifDTO, int personID, int companyID)
        {
            SPFReward rewardDTO = new SPFReward();
            SPFRewardScale result = new SPFRewardScale();
            try
            {
                spifDTO.last_user = personID;
                spifDTO.last_update = DateTime.Now;
                // A spif_reward_system_id of 0 means no reward row exists yet, so one is built
                // from the scale's values and inserted.
                if (spifDTO.spif_reward_system_id == 0)
                {
                    rewardDTO = new SPFReward
                    {
                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_user = personID,
                        for_every_amount = spifDTO.for_every_amount,
                        last_update = DateTime.Now,
                        last_user = personID,
                        reward_amount = spifDTO.reward_amount,
                        reward_system_id = spifDTO.reward_system_id,
                        spif_id = spifDTO.spif_id,
                        reward_type_comment = spifDTO.reward_type_comment,
                        reward_type_id = spifDTO.reward_type_id,
                        forevery_limit = spifDTO.forevery_limit
                    };

                    // The repository's returned object replaces the local one so that its id is
                    // read back on the next line.
                    rewardDTO = spifRewardRepository.Insert(rewardDTO);
                    // Linking the new reward id into the scale before AddUpdateSpifScale is what
                    // ties the saved scale to this reward.
                    spifDTO.spif_reward_system_id = rewardDTO.id;
                }
                else
                {
                    // For an existing reward only type, comment and limit are changed; amounts and
                    // other fields stay as stored. If Find returns null, the next line throws and
                    // the method returns null.
                    rewardDTO = spifRewardRepository.Find(spifDTO.spif_reward_system_id);
                    rewardDTO.reward_type_id = spifDTO.reward_type_id;
                    rewardDTO.reward_type_comment = spifDTO.reward_type_comment;
                    rewardDTO.forevery_limit = spifDTO.forevery_limit;   
                    spifRewardRepository.Update(rewardDTO);
                }

                // AddUpdateSpifScale returns null on its own failure, so the assignments below
                // would then throw and this method also returns null.
                result = AddUpdateSpifScale(spifDTO, personID, companyID);
                result.forevery_limit = rewardDTO.forevery_limit;
                result.reward_type_id = rewardDTO.reward_type_id;
                result.reward_type_comment = rewardDTO.reward_type_comment;
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSpifRewardScale", "SPFRewardScale: " + result);
                return null;
            }
        }
        /// <summary>
        /// Unlike its neighbours this has no try/catch, so repository exceptions reach the caller.
        /// </summary>
        public List<SPFRewardScale> GetScalesByRewardId(int id , int reward_id)
        {
            return spifScaleRepository.GetScalesByRewardId(id, reward_id);
        }
        /// <summary>
        /// The audit fields are set before Delete so the repository receives who removed the scale
        /// and when.
        /// </summary>
        public bool DeleteSPIFScale(int personID, int companyID,SPFRewardScale scale)
        {
            try
            {
                scale.last_user = personID;
                scale.last_update = DateTime.Now;
                spifScaleRepository.Delete(scale);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFScale", "SPIFScale: " + scale);
                return false;
            }
        }

        /// <summary>
        /// Removes the reward and then its scales; if the reward delete throws, the scales are not
        /// touched and false is returned.
        /// </summary>
        public bool DeleteSPIFReward(int personID, int companyID, SPFReward reward)
        {
            try
            {
                reward.last_user = personID;
                reward.last_update = DateTime.Now;
                // The audit fields set above travel with the reward into this call.
                spifRewardRepository.Delete(reward);
                spifScaleRepository.DeleteScales(reward);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFReward", "SPIFReward: " + reward);
                return false;
            }
        }

        /// <summary>
        /// Finds users, by username or employee code, and roles, by description, whose text
        /// contains the search term, ignoring case. It returns values such as "u_42" or "r_7", the
        /// same entity_type_id form that GetTargetUserRoles reads back from saved targets.
        /// </summary>
        public List<SpifTargetDTO> SearchSpifUserRoleTargets(string param, int companyID)
        {
            try
            {
                // A null term returns an empty list rather than null; an empty string matches
                // everything because the pattern becomes '%%'.
                if (param == null)
                    return new List<SpifTargetDTO>();
                // Doubling single quotes keeps the term inside the SQL string literal, so a term
                // like a'b becomes a''b.
                param = param.Replace("'", "''");
                // Both sides are lower-cased so the LIKE match ignores case. UNION also removes
                // duplicate value/text pairs across the two halves.
                string sql = string.Format($@"select 'u_'||u.person_id as value, ('User: ' || u.employee_code || '-' || u.last_name || ' ' || u.first_name ) as text FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {companyID.ToString()} AND (lower(username) like '%{param.ToLower()}%' or lower(employee_code) like '%{param.ToLower()}%')
                                                  UNION
                                                  select 'r_'||role_id as value, 'Role: ' || description as text from company_role where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'"
                    );
                List<SpifTargetDTO> list = new List<SpifTargetDTO>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     list = SQLExec.Query<SpifTargetDTO>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:SearchSpifUserRoleTargets", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Returns the saved user and role targets of a header as prefixed ids, for example "u_42"
        /// or "r_7". No is_deleted condition is applied here, unlike getSpifTargets.
        /// </summary>
        public string[] GetTargetUserRoles(int spif_id, int companyID)
        {
            try
            {
                string sql = string.Format($@"select entity_type ||'_' || entity_id from spf_spif_targets where spf_spif_header_id ={spif_id} and entity_type in ('u','r') and company_id={companyID} ");
                string[] list = new string[] { };
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<string>(sql).ToArray();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:GetTargetUserRoles", "spif_id: " + spif_id);
                return null;
            }
        }

        /// <summary>
        /// Same as GetTargetUserRoles but for store, group and area targets, giving values such as
        /// "s_12", "g_3" or "a_5".
        /// </summary>
        public string[] GetTargetStoreGroupAreas(int spif_id, int companyID)
        {
            try
            {
                string sql = string.Format($@"select entity_type ||'_' || entity_id from spf_spif_targets where spf_spif_header_id ={spif_id} and entity_type in ('s','g','a') and company_id={companyID}  ");
                string[] list = new string[] { };
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<string>(sql).ToArray();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:GetTargetStoreGroupAreas", "spif_id: " + spif_id);
                return null;
            }
        }

        /// <summary>
        /// Narrower form of GetTargetStoreGroupAreas that returns only area targets ("a_…").
        /// </summary>
        public string[] GetTargetAreas(int spif_id, int companyID)
        {
            try
            {
                string sql = string.Format($@"select entity_type ||'_' || entity_id from spf_spif_targets where spf_spif_header_id ={spif_id} and entity_type='a' and company_id={companyID}  ");
                string[] list = new string[] { };
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<string>(sql).ToArray();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:GetTargetAreas", "spif_id: " + spif_id);
                return null;
            }
        }

        /// <summary>
        /// Searches active stores (by description or code), areas and groups (by description) for
        /// one company, returning prefixed values such as "s_12", "a_5" and "g_3". An empty term
        /// returns at most 20 rows, and groups are listed first.
        /// </summary>
        public List<SpifTargetDTO> SearchSpifStoreGroupAreaTargets(string param, int companyID)
        {
            try
            {
                // null and "" are both normalised to "", which makes every LIKE pattern '%%' and
                // so matches all rows.
                if (String.IsNullOrEmpty(param))
                    param = "";
                else
                    param = param.Replace("'", "''");
                // Only the store branch requires active=true; the area and group branches filter
                // on company and description alone.
                string sql = string.Format($@" select 's_'||store_id as value,
        										'Store: ' || store_code||' - '||description as text
        								from company_stores
                                        where active=true
        									AND company_id = {companyID.ToString()}
        									AND (lower(description) like '%{param.ToLower()}%' or lower(store_code) like '%{param.ToLower()}%')
        								UNION
        								select 'a_'||store_area_id as value,
        									    'Area: ' || area_code ||' - '|| description as text
        								from company_store_area
        								where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'
                                                    UNION
                                           SELECT 'g_' || store_group_id AS VALUE,
        		                        	'Group: ' || group_code || ' - ' || description AS TEXT
        		                        FROM company_store_group
        		                        WHERE company_id = {companyID.ToString()} AND LOWER (description) LIKE '%{param.ToLower()}%'"
                    );
                // Because the term was normalised above, both null and "" reach this branch.
                if (String.IsNullOrEmpty(param))
                {
                    // Wrapping the whole UNION as a subquery makes the limit of 20 apply to the
                    // combined rows, not to one branch.
                    sql = string.Format($@"select * from ({sql}) x limit 20;");
                }

                List<SpifTargetDTO> list = new List<SpifTargetDTO>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifTargetDTO>(sql);
                }

                // Group values start with "g_" and store and area values contain no "g", so this
                // puts groups first. The sort is stable, so the other rows keep their query order.
                list = list.OrderByDescending(u => u.value.Contains("g")).ToList();

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:SearchSpifStoreGroupAreaTargets", "Search Parameter: " + param);
                return null;
            }
        }
        
        /// <summary>
        /// Area-only version of the store, group and area search; the label has no "Area:" prefix,
        /// and an empty term again caps the result at 20 rows.
        /// </summary>
        public List<SpifTargetDTO> SearchSpifAreaTargets(string param, int companyID)
        {
            try
            {
                if (String.IsNullOrEmpty(param))
                    param = "";
                else
                    param = param.Replace("'", "''");
                // Here the description is the only searched column, unlike the store branch above,
                // which also matches codes.
                string sql = string.Format($@"select 'a_'||store_area_id as value,
        									    area_code ||' - '|| description as text
        								from company_store_area
        								where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'");
                if (String.IsNullOrEmpty(param))
                {
                    sql = string.Format($@"select * from ({sql}) x limit 20;");
                }

                List<SpifTargetDTO> list = new List<SpifTargetDTO>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifTargetDTO>(sql);
                }

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFService:SearchSpifStoreGroupAreaTargets", "Search Parameter: " + param);
                return null;
            }
        }

        

        /// <summary>
        /// Lists a header's live targets with a readable label chosen by entity_type and the same
        /// prefixed value form used by the search methods.
        /// </summary>
        public List<SpifTargetDTO> getSpifTargets(int spif_id, int company_id)
        {
            try
            {
                // Any entity_type other than u, r, s or g falls into the ELSE branch and is
                // labelled as an area. A referenced row that is deleted, or for stores inactive,
                // yields a NULL label while the target row is still returned.
                string sql = string.Format($@"SELECT id, entity_id, entity_type,
CASE entity_type 
WHEN 'u' THEN(SELECT 'User: ' || employee_code || '-' || last_name || ' ' || first_name FROM person WHERE person_id = s.entity_id AND is_deleted = false) 
WHEN 'r' THEN(SELECT 'Role: ' || description FROM company_role where role_id = s.entity_id and company_id = s.company_id AND is_deleted = false) 
WHEN 's' THEN(SELECT 'Store: ' || store_code || ' - ' || description FROM company_stores WHERE store_id = s.entity_id and company_id = s.company_id AND is_deleted = false AND active = true) 
WHEN 'g' THEN(SELECT 'Group: ' || group_code || ' - ' || description FROM company_store_group WHERE store_group_id = s.entity_id AND company_id = s.company_id and is_deleted = false) 
ELSE(SELECT 'Area: ' || area_code || ' - ' || description 
FROM company_store_area WHERE store_area_id = s.entity_id AND company_id = s.company_id AND is_deleted = false) 
END AS text, entity_type || '_' || entity_id AS value 
FROM spf_spif_targets s 
WHERE company_id = {company_id} AND spf_spif_header_id = {spif_id} AND is_deleted = false");
                List<SpifTargetDTO> list = new List<SpifTargetDTO>();
                using (Binarytree.Data.SQLExecute SQLExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQLExec.Query<SpifTargetDTO>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFService:getSpifTargets", "CompanyID: " + company_id + " |Spif ID: " + spif_id);
                return null;
            }
        }

      

        #endregion

        #region SPIF NEW

        /// <summary>
        /// Saves one category: an id of 0 means insert, with creator, company and create date set;
        /// any other id means update with last_update stamped. companyID is applied only on insert.
        /// </summary>
        public SPIFCategory AddUpdateSPIFCategory(int personID, int companyID, SPIFCategory category)
        {
            try
            {

                category.last_user = personID;
                // create_user is assigned twice in this block, and both writes give it the same
                // personID.
                if (category.id == 0)
                {
                    category.create_user = personID;
                    category.company_id = companyID;
                    category.create_date = DateTime.Now;
                    category.create_user = personID;
                    return spifCategoryRepository.Insert(category);
                }
                // Reached only for existing records, because the insert branch returns early.
                category.last_update = DateTime.Now;
                return spifCategoryRepository.Update(category); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFCategory", "SPIFCategory: " + category);
                return null;
            }
        }

        /// <summary>
        /// Saves each category in list order with the same insert-or-update rule as
        /// AddUpdateSPIFCategory. An empty list returns an empty list.
        /// </summary>
        public List<SPIFCategory> AddUpdateSPIFCategories(int personID, int companyID, List<SPIFCategory> categories)
        {
            List<SPIFCategory> item = new List<SPIFCategory>();
            try
            {
                // If one item throws, the ones before it are already saved, but the method returns
                // null, so the caller does not get the list of those that succeeded.
                foreach (SPIFCategory category in categories)
                {
                    category.last_user = personID;
                    if (category.id == 0)
                    {
                        category.create_user = personID;
                        category.company_id = companyID;
                        category.create_date = DateTime.Now;
                        category.create_user = personID;
                        item.Add(spifCategoryRepository.Insert(category));
                    }
                    else
                    {
                        category.last_update = DateTime.Now;
                        item.Add(spifCategoryRepository.Update(category));
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFCategories", "SPIFCategory: " + item);
                return null;
            }
        }
        /// <summary>
        /// The audit fields are set before Delete so the repository receives who removed the
        /// category and when.
        /// </summary>
        public bool DeleteSPIFCategory(int personID, int companyID, SPIFCategory category)
        {
            try
            {
                category.last_user = personID;
                category.last_update = DateTime.Now;
                spifCategoryRepository.Delete(category);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFCategory", "SPIFCategory: " + category);
                return false;
            }
        }

        #endregion
        #region SPIFGroup
        /// <summary>
        /// Same insert-or-update rule as AddUpdateSPIFCategory, applied to a group through the
        /// group repository.
        /// </summary>
        public SPIFGroup AddUpdateSPIFGroup(int personID, int companyID, SPIFGroup Group)
        {
            try
            {
                Group.last_user = personID;
                if (Group.id == 0)
                {
                    Group.create_user = personID;
                    Group.company_id = companyID;
                    Group.create_date = DateTime.Now;
                    Group.create_user = personID;
                    return spifGroupRepository.Insert(Group);
                }
                Group.last_update = DateTime.Now;
                return spifGroupRepository.Update(Group); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFGroup", "SPIFGroup: " + Group);
                return null;
            }
        }

        /// <summary>
        /// List form for groups, with the same per-item rule and the same partial-save behaviour
        /// when one item fails.
        /// </summary>
        public List<SPIFGroup> AddUpdateSPIFGroups(int personID, int companyID, List<SPIFGroup> categories)
        {
            List<SPIFGroup> item = new List<SPIFGroup>();
            try
            {
                foreach (SPIFGroup category in categories)
                {
                    category.last_user = personID;
                    if (category.id == 0)
                    {
                        category.create_user = personID;
                        category.company_id = companyID;
                        category.create_date = DateTime.Now;
                        category.create_user = personID;
                        item.Add(spifGroupRepository.Insert(category));
                    }
                    else
                    {
                        category.last_update = DateTime.Now;
                        item.Add(spifGroupRepository.Update(category));
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFGroups", "SPIFGroup: " + item);
                return null;
            }
        }
        /// <summary>
        /// Stamps last_user and last_update on the group, then hands it to the group repository's
        /// Delete.
        /// </summary>
        public bool DeleteSPIFGroup(int personID, int companyID, SPIFGroup Group)
        {
            try
            {
                Group.last_user = personID;
                Group.last_update = DateTime.Now;
                spifGroupRepository.Delete(Group);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFGroup", "SPIFGroup: " + Group);
                return false;
            }
        }

        #endregion
        #region SPIFFamily
        /// <summary>
        /// Same insert-or-update rule as AddUpdateSPIFCategory, applied to a family.
        /// </summary>
        public SPIFFamily AddUpdateSPIFFamily(int personID, int companyID, SPIFFamily Family)
        {
            try
            {
                Family.last_user = personID;
                if (Family.id == 0)
                {
                    Family.create_user = personID;
                    Family.company_id = companyID;
                    Family.create_date = DateTime.Now;
                    Family.create_user = personID;
                    return spifFamilyRepository.Insert(Family);
                }
                Family.last_update = DateTime.Now;
                return spifFamilyRepository.Update(Family); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFFamily", "SPIFFamily: " + Family);
                return null;
            }
        }

        /// <summary>
        /// List form for families; an exception stops the loop and returns null after earlier items
        /// are already written.
        /// </summary>
        public List<SPIFFamily> AddUpdateSPIFFamilies(int personID, int companyID, List<SPIFFamily> categories)
        {
            List<SPIFFamily> item = new List<SPIFFamily>();
            try
            {
                foreach (SPIFFamily category in categories)
                {
                    category.last_user = personID;
                    if (category.id == 0)
                    {
                        category.create_user = personID;
                        category.company_id = companyID;
                        category.create_date = DateTime.Now;
                        category.create_user = personID;
                        item.Add(spifFamilyRepository.Insert(category));
                    }
                    else
                    {
                        category.last_update = DateTime.Now;
                        item.Add(spifFamilyRepository.Update(category));
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFFamilies", "SPIFFamily: " + item);
                return null;
            }
        }
        /// <summary>
        /// Stamps the audit fields on the family before the repository's Delete.
        /// </summary>
        public bool DeleteSPIFFamily(int personID, int companyID, SPIFFamily Family)
        {
            try
            {
                Family.last_user = personID;
                Family.last_update = DateTime.Now;
                spifFamilyRepository.Delete(Family);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFFamily", "SPIFFamily: " + Family);
                return false;
            }
        }

        #endregion
        #region SPIFScope
        /// <summary>
        /// Same insert-or-update rule as AddUpdateSPIFCategory, applied to a scope.
        /// </summary>
        public SPIFScope AddUpdateSPIFScope(int personID, int companyID, SPIFScope Scope)
        {
            try
            {
                Scope.last_user = personID;
                if (Scope.id == 0)
                {
                    Scope.create_user = personID;
                    Scope.company_id = companyID;
                    Scope.create_date = DateTime.Now;
                    Scope.create_user = personID;
                    return spifScopeRepository.Insert(Scope);
                }
                Scope.last_update = DateTime.Now;
                return spifScopeRepository.Update(Scope); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFScope", "SPIFScope: " + Scope);
                return null;
            }
        }

        /// <summary>
        /// List form for scopes, processed in order with the same partial-save behaviour.
        /// </summary>
        public List<SPIFScope> AddUpdateSPIFScopes(int personID, int companyID, List<SPIFScope> categories)
        {
            List<SPIFScope> item = new List<SPIFScope>();
            try
            {
                foreach (SPIFScope category in categories)
                {
                    category.last_user = personID;
                    if (category.id == 0)
                    {
                        category.create_user = personID;
                        category.company_id = companyID;
                        category.create_date = DateTime.Now;
                        category.create_user = personID;
                        item.Add(spifScopeRepository.Insert(category));
                    }
                    else
                    {
                        category.last_update = DateTime.Now;
                        item.Add(spifScopeRepository.Update(category));
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFScopes", "SPIFScope: " + item);
                return null;
            }
        }
        /// <summary>
        /// Stamps the audit fields on the scope before the repository's Delete.
        /// </summary>
        public bool DeleteSPIFScope(int personID, int companyID, SPIFScope Scope)
        {
            try
            {
                Scope.last_user = personID;
                Scope.last_update = DateTime.Now;
                spifScopeRepository.Delete(Scope);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFScope", "SPIFScope: " + Scope);
                return false;
            }
        }

        #endregion
        #region SPIFType
        /// <summary>
        /// Same insert-or-update rule as AddUpdateSPIFCategory, applied to a type.
        /// </summary>
        public SPIFType AddUpdateSPIFType(int personID, int companyID, SPIFType Type)
        {
            try
            {
                Type.last_user = personID;
                if (Type.id == 0)
                {
                    Type.create_user = personID;
                    Type.company_id = companyID;
                    Type.create_date = DateTime.Now;
                    Type.create_user = personID;
                    return spifTypeRepository.Insert(Type);
                }
                Type.last_update = DateTime.Now;
                return spifTypeRepository.Update(Type); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFType", "SPIFType: " + Type);
                return null;
            }
        }

        /// <summary>
        /// List form for types, processed in order with the same partial-save behaviour.
        /// </summary>
        public List<SPIFType> AddUpdateSPIFTypes(int personID, int companyID, List<SPIFType> categories)
        {
            List<SPIFType> item = new List<SPIFType>();
            try
            {
                foreach (SPIFType category in categories)
                {
                    category.last_user = personID;
                    if (category.id == 0)
                    {
                        category.create_user = personID;
                        category.company_id = companyID;
                        category.create_date = DateTime.Now;
                        category.create_user = personID;
                        item.Add(spifTypeRepository.Insert(category));
                    }
                    else
                    {
                        category.last_update = DateTime.Now;
                        item.Add(spifTypeRepository.Update(category));
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:AddUpdateSPIFTypes", "SPIFType: " + item);
                return null;
            }
        }
        /// <summary>
        /// Stamps the audit fields on the type before the repository's Delete.
        /// </summary>
        public bool DeleteSPIFType(int personID, int companyID, SPIFType Type)
        {
            try
            {
                Type.last_user = personID;
                Type.last_update = DateTime.Now;
                spifTypeRepository.Delete(Type);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SPIFService:DeleteSPIFType", "SPIFType: " + Type);
                return false;
            }
        }
        #endregion

        #region Import

        /// <summary>
        /// Creates a new GUID, registers a request header for it through the import repository, and
        /// returns it with the current time.
        /// </summary>
        public SELMELIN.POCOs.SpifNew.ImportSpifValuePreStageResponse TokenInitiation()
        {
            try
            {
                // A new GUID is made per call, so every call registers a separate header.
                Guid guid = Guid.NewGuid();
                SELMELIN.POCOs.SpifNew.ImportSpifValuePreStageResponse ImportSpifValuePreStageResponse = new POCOs.SpifNew.ImportSpifValuePreStageResponse();
                // The token is set on the response only when the repository reports that the
                // header was inserted.
                if (spifImportStageRepository.InsertRequestTokenHeader(0,guid))
                {
                    ImportSpifValuePreStageResponse.token = guid;
                }
                // The time is set whether or not the header insert succeeded.
                ImportSpifValuePreStageResponse.time = DateTime.Now;

                return ImportSpifValuePreStageResponse;
            }
            catch (Exception ex)
            {
                // Unlike the methods above, import failures are not logged here; they reach the
                // caller, and throw ex restarts the stack trace at this line.
                throw ex;
            }
        }

        /// <summary>
        /// Hands the imported rows and company id to the import repository's staging insert and
        /// returns its result.
        /// </summary>
        public bool InsertionToIntermediate(List<SPIFImportStage> importedData, int company_id)
        {
            try
            {
                return spifImportStageRepository.InsertSpifImportedStage(importedData, company_id, 53);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the same row list to the repository's header update and returns its result.
        /// </summary>
        public bool UpdateIntermediate(List<SPIFImportStage> importedData, int company_id)
        {
            try
            {
                return spifImportStageRepository.UpdateRequestTokenHeader(importedData, company_id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Completes the batch named by the first row's batch_id, so all rows are expected to share
        /// one batch; an empty list makes importedData[0] throw, and that exception is passed on.
        /// </summary>
        public bool ImportBatch_ApiImport(List<SPIFImportStage> importedData, int company_id)
        {
            try
            {
                return spifImportStageRepository.CompleteBatchImport(importedData[0].batch_id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #endregion
    }
}
