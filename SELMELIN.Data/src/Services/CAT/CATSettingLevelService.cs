/*
 * Manages the ordered list of levels under one CAT setting, reading and writing every row through
 * a CATSettingLevelRepository. Levels carry an order value that the methods keep as a run 1..n per
 * setting: new single levels are appended, deletion renumbers the rest, and moving swaps a level
 * with its neighbour. Most public methods catch exceptions, log them through ErrorHandler with a
 * context string, and return null, false or a default object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;

namespace SELMELIN.Data.Services.CAT
{
    public class CATSettingLevelService
    {
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        NotificationService notificationsSrv { get; set; }
        CATSettingLevelRepository catSettingLevelRepo { get; set; }
        public CATSettingLevelService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public CATSettingLevelService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes an existing repository and leaves the connection string and provider fields null.
        /// </summary>
        public CATSettingLevelService(CATSettingLevelRepository catSettingLevelRepo)
        {
            this.catSettingLevelRepo = catSettingLevelRepo;
        }
        /// <summary>
        /// Replaces the setting's levels with data. Each item is upserted under cat_setting_id,
        /// then each stored level whose id is absent from data is deleted. Returns the same list it
        /// was given, or null after a logged exception.
        /// </summary>
        public List<CATSettingLevelDetail> UpsertCATSettingLevels(List<CATSettingLevelDetail> data, int cat_setting_id, int personID, int companyID)
        {
            try
            {
                // The rows to delete are picked before the upserts run, so only levels that
                // existed beforehand are compared against the incoming ids.
                List<CATSettingLevelDetail> intial = catSettingLevelRepo.GetAll(cat_setting_id, "csl.order", "ASC").Where(ea => !data.Any(na => na.id == ea.id)).ToList();
                foreach (CATSettingLevelDetail score in data)
                {
                    score.cat_setting_id = cat_setting_id;
                    
                    // The person and company recorded here come from CurrentProfile.LoginUser.
                    catSettingLevelRepo.UpsertCATSettingLevel(score, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                }
                foreach (CATSettingLevelDetail ea in intial)
                {
                    CATSettingLevel oea = new CATSettingLevel(ea);
                    catSettingLevelRepo.Delete(oea);
                }

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:UpsertCATSettingLevels", "Company ID |" + companyID);
                return null;
            }
        }
        public CATSettingLevelDetail UpsertCATSettingLevel(CATSettingLevelDetail data, int personID, int companyID)
        {
            try
            {
                // A new level goes after all existing levels of its setting: with 3 levels already
                // stored it gets order 4.
                if (data.id == 0)
                {
                    int count = catSettingLevelRepo.GetTotalCount("cat_setting_id=" + data.cat_setting_id);
                    data.order = count + 1;
                }
                return catSettingLevelRepo.UpsertCATSettingLevel(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:UpsertCATSettingLevel", "Company ID |" + companyID);
                return null;
            }
        }
        public List<CATSettingLevelDetail> GetAll(int cat_setting_id, string sortby, string order)
        {
            try
            {
                return catSettingLevelRepo.GetAll(cat_setting_id, sortby, order);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:GetAll", "Cat Setting ID |" + cat_setting_id);
                return null;
            }
        }

        /// <summary>
        /// Returns null when no row has this id, but a new empty CATSettingLevel when the lookup
        /// throws.
        /// </summary>
        public CATSettingLevel GetById(int id)
        {
            CATSettingLevel catSettingLevel = new CATSettingLevel();
            try
            {
                catSettingLevel = catSettingLevelRepo.GetData("id = " + id).FirstOrDefault();
                return catSettingLevel;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:GetById", "Cat Setting Level ID |" + id);
                return catSettingLevel;
            }
        }
        public bool DeleteCATSettingLevel(int id)
        {
            try
            {
            int cat_setting_id = 0;
            // The parent setting id is read before the delete because the row is gone afterwards.
            // If no row matches, it stays 0 and the renumbering writes nothing.
            CATSettingLevel catSettingLevel = catSettingLevelRepo.GetData("id = " + id).FirstOrDefault();
            if(catSettingLevel!=null)
            {
                cat_setting_id = catSettingLevel.cat_setting_id;
            }
            catSettingLevelRepo.DeleteCATSettingLevel(id);
            ReOrderCATSettingLevel(cat_setting_id);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:DeleteCATSettingLevel", "Cat Setting Level ID |" + id);
                return false;
            }
        }
        /// <summary>
        /// Takes a setting id, not a level id. Rewrites each level's order to its position in the
        /// current ascending order, so orders 1, 3, 4 become 1, 2, 3. Id 0 or an empty list writes
        /// nothing.
        /// </summary>
        public bool ReOrderCATSettingLevel(int id)
        {
            if (id != 0)
            {
                List<CATSettingLevelDetail> collection = catSettingLevelRepo.GetAll(id, "csl.order", "ASC");
                if (collection != null && collection.Count > 0 )
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        CATSettingLevelDetail c = collection[i];
                        var neworder = i + 1;
                        catSettingLevelRepo.UpdateCATSettingLevelOrder(c.id, neworder);
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Swaps a level with its neighbour above ("UP") or below ("DOWN") in the ascending list,
        /// writing list positions plus one as the new orders. With three levels, moving the one at
        /// index 2 UP gives it order 2 and gives order 3 to the level that was at index 1. Moving
        /// the first level UP or the last DOWN indexes outside the list; the exception is logged
        /// and false returned.
        /// </summary>
        public bool UpdateCATSettingLevelOrder(int id, string movement)
        {
            try
            {
                CATSettingLevel catSettingLevel = catSettingLevelRepo.GetData("id = " + id).FirstOrDefault();
                CATSettingLevelDetail from = new CATSettingLevelDetail();
                CATSettingLevelDetail to = new CATSettingLevelDetail();


                List<CATSettingLevelDetail> list = catSettingLevelRepo.GetAll(catSettingLevel.cat_setting_id, "csl.order", "ASC");


                from = list.Where(x => x.id == id).FirstOrDefault();

                int index = list.IndexOf(from);
                int toindex = 0;

                if (movement == "UP")
                {
                    to = list[index - 1];
                    toindex = index - 1;
                }
                else if (movement == "DOWN")
                {
                    to = list[index + 1];
                    toindex = index + 1;
                }

                // Both rows must be written: the moved level takes the neighbour's position and
                // the neighbour takes the vacated one.
                catSettingLevelRepo.UpdateCATSettingLevelOrder(from.id, toindex + 1);
                catSettingLevelRepo.UpdateCATSettingLevelOrder(to.id, index + 1);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:UpdateCATSettingLevelOrder", "Cat Setting Level ID |" + id);
                return false;
            }
        }

    }
}
