/*
 * Keeps a category's search-keyword links in step with a list of view models, and creates keyword
 * records for labels that have no id yet. SaveCategorySearchKeywords reads the stored links from
 * CategorySearchKeywordRepository and compares them with the view entries whose id is non-zero. It
 * then updates, inserts or deletes links to match. Entries with id 0 are inserted as SearchKeyword
 * records through SearchKeywordRepository and linked to the category. The method returns the
 * category's keyword texts as read afterwards, or null after logging any exception.
 */
using System;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class CategorySearchKeywordService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private Repositories.Classes.Magazine.SearchKeywordRepository searchKeywordRepo { get; set; }

        private Repositories.Classes.Magazine.CategorySearchKeywordRepository categorySearchKeywordRepo { get; set; }

        /// <summary>
        /// Both repositories are built on the same main connection. Only this constructor also
        /// creates the NotificationService, from the separate files connection.
        /// </summary>
        public CategorySearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            categorySearchKeywordRepo = new Repositories.Classes.Magazine.CategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new Repositories.Classes.Magazine.SearchKeywordRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CategorySearchKeywordService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            categorySearchKeywordRepo = new Repositories.Classes.Magazine.CategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new Repositories.Classes.Magazine.SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes both repositories as given and leaves the connection fields and notificationsSrv
        /// unset.
        /// </summary>
        public CategorySearchKeywordService(Repositories.Classes.Magazine.CategorySearchKeywordRepository categorySearchKeywordRepo, Repositories.Classes.Magazine.SearchKeywordRepository searchKeywordRepo)
        {
            this.categorySearchKeywordRepo = categorySearchKeywordRepo;
            this.searchKeywordRepo = searchKeywordRepo;
        }

        /// <summary>
        /// Example: view entries {id 4} and {id 0, label "x"}, with stored links to keyword ids {4,
        /// 7}. Link 4 is updated, link 7 is deleted and no link is inserted by id; then keyword "x"
        /// is created and linked. A null list throws inside Where, and the catch returns null.
        /// </summary>
        public List<CategorySearchKeywordVM> SaveCategorySearchKeywords(List<CategorySearchKeywordVM> searchKeywords, int categoryID, int personID, int companyID)
        {
            try
            {

                List<SELMELIN.POCOs.Magazine.CategorySearchKeyword> existingSearchKeywords = new List<SELMELIN.POCOs.Magazine.CategorySearchKeyword>();

                existingSearchKeywords = this.categorySearchKeywordRepo.GetExistingCategorySearchKeywords(companyID, categoryID);

                if(existingSearchKeywords != null)
                {
                    // A non-zero id is taken as an existing keyword to link. An id of 0 means the
                    // label is new and its keyword record must still be created.
                    List<int> searchKeywordsIdInView = searchKeywords.Where(x => x.id!= 0).Select(x => x.id).ToList();
                    List<string> searchKeywordsInView = searchKeywords.Where(x => x.id == 0).Select(x => x.label).ToList();
                    var newSearchKeywords = new List<CategorySearchKeyword>();
                    foreach (var searchKeyword in searchKeywordsIdInView)
                    {
                        newSearchKeywords.Add(new CategorySearchKeyword() { search_keyword_id = searchKeyword });
                    }

                    //Add existing searchKeywords to be updated
                    var searchKeywordsToBeUpdate = existingSearchKeywords.Where(ea => (newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id))).ToList();

                    //Add new searchKeywords to be Inserted
                    var searchKeywordsToBeInsert = newSearchKeywords.Where(na => (!existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id))).ToList();

                    //Add existing searchKeywords to be deleted
                    var searchKeywordToBeDelete = existingSearchKeywords.Where(ea => (!newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id))).ToList();


                    //Update existing searchKeywords
                    foreach (var searchKeyword in searchKeywordsToBeUpdate)
                    {
                        // last_user comes from CurrentProfile.LoginUser rather than personID,
                        // which is only passed to the repository.
                        searchKeyword.last_update = DateTime.Now;
                        searchKeyword.last_user = CurrentProfile.LoginUser.person_id;
                        this.categorySearchKeywordRepo.UpsertCategorySearchKeyword(searchKeyword, personID, companyID);
                    }

                    //insert new searchKeywords
                    foreach (var searchKeyword in searchKeywordsToBeInsert)
                    {
                        // New links hold only search_keyword_id until these category, company,
                        // user and date fields are filled.
                        searchKeyword.category_id = categoryID;
                        searchKeyword.company_id = companyID;
                        searchKeyword.last_update = DateTime.Now;
                        searchKeyword.last_user = CurrentProfile.LoginUser.person_id;
                        searchKeyword.create_user = CurrentProfile.LoginUser.person_id;
                        searchKeyword.create_date = DateTime.Now;
                        this.categorySearchKeywordRepo.UpsertCategorySearchKeyword(searchKeyword, personID, companyID);
                    }

                    //delete searchKeywords
                    foreach (var searchKeyword in searchKeywordToBeDelete)
                    {
                        this.categorySearchKeywordRepo.Delete(searchKeyword);
                    }


                    //insert non existingtext in dictionary list
                    foreach (var searchKeyword in searchKeywordsInView)
                    {
                        // Each id-0 label is inserted as its own SearchKeyword record, so the same
                        // text sent twice yields two records. Here the user fields take personID,
                        // not CurrentProfile.
                        SearchKeyword record = new SearchKeyword()
                        {
                            description = searchKeyword,
                            create_user = personID,
                            last_user = personID,
                            company_id = companyID
                        };
                        record = this.searchKeywordRepo.Insert(record);

                        // When Insert returns null, no link is made for that label and the loop
                        // goes on. existingSearchKeywords was read before this loop, so links made
                        // here are never in the delete set.
                        if (record != null)
                        {
                            // The link carries only category_id and search_keyword_id. Company and
                            // person reach the repository through the upsert arguments.
                            CategorySearchKeyword categoryKeyword = new CategorySearchKeyword()
                            {
                                category_id = categoryID,
                                search_keyword_id = record.id
                            };

                            categorySearchKeywordRepo.UpsertCategorySearchKeyword(categoryKeyword, personID, companyID);

                        }
                    }





                }
                else
                {
                    foreach (var searchKeyword in existingSearchKeywords)
                    {
                        this.categorySearchKeywordRepo.Delete(searchKeyword);
                    }

                }


                // Read after all writes, so the result includes the links created for new labels.
                return this.categorySearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, categoryID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CategorySearchKeywordService:SaveCategorySearchKeywords", "Company ID: " + companyID + " Category ID: " + categoryID + "");
                return null;
            }

        }
    }
}
